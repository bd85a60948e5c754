namespace Dandara.Analytics
{
    /// <summary>
    /// Something the analytics debug panel can draw with IMGUI.
    /// </summary>
    public interface IAnalyticsInfoView
    {
        void GUI();
    }
}
