/*
 * Forwards HUD show and hide calls to the HUDManager singleton, and shows its small or big text
 * from the stored translation IDs, read through Translate.Get at call time.
 */
using UnityEngine;

public class HUDManagerProxy : MonoBehaviour
{
    [TranslationID]
    public string smallTextID;

    [TranslationID]
    public string bigTextID;

    public void Show()
    {
        HUDManager.instance.Show();
    }

    public void Hide()
    {
        HUDManager.instance.Hide();
    }

    public void ShowSmallText()
    {
        HUDManager.instance.ShowSmallText(Translate.Get(smallTextID, "Hud Proxy Small Text"));
    }

    public void ShowBigText()
    {
        HUDManager.instance.ShowBigText(Translate.Get(bigTextID, "Hud Proxy Small Text"));
    }
}
