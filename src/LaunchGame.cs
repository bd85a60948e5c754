/*
 * Drives a loading screen. On Start it loads the next scene in build order additively and holds
 * activation until loading reaches Unity's 0.9 ceiling and a minimum time has passed. Meanwhile it
 * fills a bar that reaches barFillBeforeLoad at activation and 1 when done. It then fades out the
 * launcher's canvas group and unloads the launcher scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

[System.Serializable]
public struct LoadingUISetup
{
    [SerializeField]
    Text text;
    [SerializeField]
    Image img;

    public void UpdateText(string loadingText)
    {
        if(text != null)
        {
            text.text = loadingText;
        }
    }

    public void UpdateRate(float rate)
    {
        // Clamped so callers can pass any rate; fillAmount only sees 0 to 1.
        rate = Mathf.Clamp01(rate);
        if(img != null)
        {
            img.fillAmount = rate;
        }
    }
}

public class LaunchGame : MonoBehaviour {
    public CanvasGroupFade onFinishedLaunchingFadeOut;
    public LoadingUISetup loadingUI;

    bool _going = false;
    public float minTimeBeforeLoad = 1f;
    public float barFillBeforeLoad = 0.7f;
    public float timeToExtraLerp = 35f;

    void Awake()
    {
        _going = false;
    }

    public void Start()
    {
        LaunchGameAsync();
    }

    void LaunchGameNormally()
    {
        if (_going)
        {
            Debug.LogWarning("Already launching game!");
            return;
        }
        _going = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    void LaunchGameAsync()
    {
        StartCoroutine(AsyncLoad());
    }


    IEnumerator AsyncLoad()
    {
        // _going stops a second run of this coroutine from loading the scene twice.
        if(_going)
            yield break;
        _going = true;
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        yield return new WaitForSeconds(1f);
        
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(currentSceneIndex + 1, LoadSceneMode.Additive);
        asyncLoad.allowSceneActivation = false;

        loadingUI.UpdateText("Starting");


        float scaledPerc = 0f;
        float currentTime = 0f;
        float lerpedTime = 0f;
      
        yield return new WaitForEndOfFrame();
        // With activation held, Unity stops progress at 0.9, so this waits for that and for
        // minTimeBeforeLoad.
        while (asyncLoad.progress < 0.9f || currentTime < minTimeBeforeLoad)
        {
            currentTime += Time.deltaTime;

            float teste = Mathf.Clamp01(Mathf.InverseLerp(0, minTimeBeforeLoad, currentTime));
            lerpedTime = Mathf.InverseLerp(0, timeToExtraLerp, currentTime);
            // Averages the load, minimum-time and extra-time fractions. With progress 0.9, 1 s
            // elapsed, minTimeBeforeLoad 1 and timeToExtraLerp 35, this gives (1 + 1 + 0.029) / 3
            // ≈ 0.676, scaled by 0.7 to about 0.47.
            scaledPerc = (asyncLoad.progress / 0.9f + teste + lerpedTime) / 3f;

            //set progress before the actual activation
            scaledPerc = barFillBeforeLoad * scaledPerc;
            loadingUI.UpdateRate(scaledPerc);
            yield return new WaitForEndOfFrame();
        }

        //set progress just after the actual activation
        scaledPerc = barFillBeforeLoad;
        loadingUI.UpdateRate(scaledPerc);

        asyncLoad.allowSceneActivation = true;

        currentTime = 0f;
        while (!asyncLoad.isDone)
        {
            currentTime += Time.deltaTime;

            // Fills the rest slowly over timeToExtraLerp seconds: after 3.5 s with the defaults,
            // 0.7 + 0.3 × 0.1 = 0.73.
            scaledPerc = barFillBeforeLoad + (1f-barFillBeforeLoad)*Mathf.InverseLerp(0, timeToExtraLerp, currentTime);
            loadingUI.UpdateRate(scaledPerc);
            yield return new WaitForEndOfFrame();
        }

        loadingUI.UpdateRate(1f);
        yield return new WaitForSeconds(.5f);
        if (onFinishedLaunchingFadeOut != null)
        {
            onFinishedLaunchingFadeOut.TurnOff();
            yield return new WaitForSeconds(onFinishedLaunchingFadeOut.fadeDuration);
        }
        // Unloading the launcher's own scene last leaves only the newly loaded one.
        SceneManager.UnloadSceneAsync(currentSceneIndex);
    }
}
