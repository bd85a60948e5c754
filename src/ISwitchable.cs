/// <summary>
/// Something with an on and an off state, reached either through its transition or at once.
/// </summary>
public interface ISwitchable
{
}
