// Stand-in for UnityEngine.Cursor and CursorLockMode (cursor state kept, nothing shown).
namespace UnityEngine
{
    /// <summary>
    /// Unity's CursorLockMode also has Confined = 2.
    /// </summary>
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        static Cursor()
        {
            EngineLoop.Resetting += () =>
            {
                visible = true;
                lockState = CursorLockMode.None;
            };
        }

        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }
}
