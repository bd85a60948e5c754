using UnityEngine;
using UnityEngine.Analytics;

public class UnityPrivacyCaller : MonoBehaviour
{
    [TranslationID]
    public string errorMessageTitleID;

    /// <summary>
    /// The title is translated but the reason text from the privacy service is shown as it arrives.
    /// </summary>
    private void OnFailure(string reason)
    {
        //They don't need localization for this, no one will access if they did not found this press.
        PersistentSingleton<UIMessageManager>.instance.ShowMessage(Translate.Get(errorMessageTitleID),
                                                                    reason);
    }

    private void OnURLReceived(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenPrivacyURL()
    {
        // Both callbacks run asynchronously once the privacy service answers or fails.
        DataPrivacy.FetchPrivacyUrl(OnURLReceived, OnFailure);
    }
}
