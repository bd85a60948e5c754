using UnityEngine;

public class GameInit : MonoBehaviour
{
	public bool enableLogInDevAndEditorBuilds = true;

	void Awake()
	{
		#if UNITY_SWITCH
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Application.targetFrameRate = 30;
		#else
			Application.targetFrameRate = 60;
		#endif

		#if DEV_TOOLS
			if (enableLogInDevAndEditorBuilds)
			{
				Debug.unityLogger.logEnabled = true;
			}
			else
			{
				Debug.unityLogger.logEnabled = false;
			}
		#else
			Debug.unityLogger.logEnabled = false;
		#endif
	}
}
