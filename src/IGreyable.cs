/// <summary>
/// A UI element that can show itself greyed out (unavailable) or normal.
/// </summary>
public interface IGreyable
{
    void SetGrayed(bool grayed);
}
