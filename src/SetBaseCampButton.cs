/*
 * Drives a button that marks the current room as the base camp. While enabled it listens for
 * clicks and for GameManager's OnBaseCampChange. On each change it disables the button and shows
 * checkpointSetText once the current room is the base camp, or shows setCheckpointText and
 * re-enables it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SetBaseCampButton : MonoBehaviour
{
    [TranslationID]
    public string setCheckpointText;
    [TranslationID]
    public string checkpointSetText;

    Text _text;

    Button _b;

    public void Awake()
    {
        _b = GetComponent<Button>();

        _text = GetComponentInChildren<Text>();
    }

    public void OnEnable()
    {
        _b.onClick.AddListener(SetBaseCamp);

        if (PersistentSingleton<GameManager>.instance)
        {
            PersistentSingleton<GameManager>.instance.OnBaseCampChange += OnBaseCampChanged;
        }

        // Refreshes at once so the label and interactable state match the current room as soon as
        // the button appears.
        OnBaseCampChanged();
    }

    public void OnDisable()
    {
        // RemoveAllListeners drops every click listener on this button, including any added
        // elsewhere, not just SetBaseCamp.
        _b.onClick.RemoveAllListeners();

        if (PersistentSingleton<GameManager>.instance)
        {
            PersistentSingleton<GameManager>.instance.OnBaseCampChange -= OnBaseCampChanged;
        }
    }

    public void OnBaseCampChanged()
    {
        bool isMarked = PersistentSingleton<GameManager>.instance.IsInBaseCampRoom();

        _b.interactable = !isMarked;

        _text.text = isMarked ? Translate.Get(checkpointSetText) : Translate.Get(setCheckpointText);
    }

    public void SetBaseCamp()
    {
        PersistentSingleton<GameManager>.instance.SetBaseCampRoom();
    }
}
