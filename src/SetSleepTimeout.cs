using UnityEngine;

public class SetSleepTimeout : MonoBehaviour
{
    public enum SleepTimeoutMode
    {

        /// <summary>
        /// Device sleep mode that allows the screen to dim and the device
        /// to sleep normally.  Try this for apps that are not animation or
        /// video heavy.
        /// </summary>
        SystemSetting,

        /// <summary>
        /// Device sleep mode that never allows the device to sleep. Try
        /// this setting if your app is animation and/or video heavy.
        /// </summary>        
        NeverSleep,
    }

    public SleepTimeoutMode timeoutMode = SleepTimeoutMode.NeverSleep;

    /// <summary>
    /// Applied once at start; changing the field later has no effect.
    /// </summary>
    void Start()
    {
        switch (timeoutMode)
        {
            case SleepTimeoutMode.SystemSetting:
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                break;
            case SleepTimeoutMode.NeverSleep:
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                break;
        }
    }
}
