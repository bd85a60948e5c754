/*
 * Translates its title, message and option labels and shows them through UIMessageManager, then
 * sends the chosen button to the matching UnityEvent. Labels are built once in Awake, with
 * mainOption at index 0 and otherOptions after it. The index the manager reports follows the same
 * order.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


public class UIMessageShow : MonoBehaviour
{
    [TranslationID]
    public string titleID;

    [TranslationID]
    public string messageID;
    public UIMessageOption mainOption;
    public UIMessageOption[] otherOptions;

    private string[] _optionTexts;

    [Serializable]
    public struct UIMessageOption
    {
        [TranslationID]
        public string buttonTextID;
        public UnityEvent onOptionChosen;
    }

    private void Awake()
    {
        _optionTexts = new string[otherOptions.Length + 1];
        int current = 0;
        _optionTexts[0] = Translate.Get(mainOption.buttonTextID);
        current++;
        foreach (var option in otherOptions)
        {
            _optionTexts[current] = Translate.Get(option.buttonTextID);
            current++;
        }
    }

    public void Show()
    {
        PersistentSingleton<UIMessageManager>.instance.ShowMessage(Translate.Get(titleID), Translate.Get(messageID), OnOptonChosen, _optionTexts);
    }

    private void OnOptonChosen(int choice)
    {
        if(choice == 0)
        {
            mainOption.onOptionChosen.Invoke();
        }
        else
        { 
            // Example: choice 2 invokes otherOptions[1].
            otherOptions[choice-1].onOptionChosen.Invoke();
        }
    }
}
