/*
 * Shows the on-screen glyph for one Rewired action and a translated label. The glyph comes from
 * the InputModeManager's current UI map, and the art is queried again whenever the manager reports
 * a map change.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Dandara.Input;

public class ControllerUI : MonoBehaviour
{
	[ActionIdProperty(typeof(RewiredConsts.Action))]
	public int action;

	[TranslationID]
	public string translationID;

    public Image icon;
    public Text text;

    public bool setGameObjectInactiveIfNoImage = true;

    void Start()
    {
        // Subscribing before the first refresh below lets later map changes keep updating the
        // icon, even after an earlier refresh hid the object.
        PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap += OnChangeControllerUIMap;
        
        if (text != null)
        { 
            text.text = Translate.Get(translationID, "ControllerUI");
        }
        
        OnChangeControllerUIMap();
    }

    void OnDestroy()
    {
        if (PersistentSingleton<InputModeManager>.instance != null)
        {
            PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap -= OnChangeControllerUIMap;
        }
    }

    void OnChangeControllerUIMap()
    {
        var art = PersistentSingleton<InputModeManager>.instance.GetUIForAction(action);
        // Null comes back while the map ID is None or the action has no entry; with the flag off,
        // the icon keeps its previous sprite.
        if (art == null)
        {
            if (setGameObjectInactiveIfNoImage)
            {
                gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (setGameObjectInactiveIfNoImage)
            {
                gameObject.SetActive(true);
            }
            if (icon != null)
            {
                icon.sprite = art;
                icon.SetNativeSize();
            }
        }
    }

} 
