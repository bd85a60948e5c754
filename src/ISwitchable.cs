/// <summary>
/// Something with an on and an off state, reached either through its transition or at once.
/// </summary>
public interface ISwitchable
{
    void TurnOn();
    void TurnOff();
    void TurnOnImmediate();
    void TurnOffImmediate();
    void Switch();
}
