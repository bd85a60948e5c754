/*
 * Shows modal messages one at a time, each with a title, text and any number of buttons, and
 * queues the rest. Buttons are cloned from a template Button inside buttonsContainer, and each
 * clone reports its index to the message's callback. Pressing a button fades the panel out. When
 * the fade ends, the clones are destroyed and the next queued message is shown. _isShowing stays
 * true across that hand-off.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageManager : PersistentSingleton<UIMessageManager>
{
    public delegate void UIMessageCallback(int buttonID);
    public CanvasGroup screenContentCanvasGroup;
    public Text messageTitle;
    public Text messageText;
    public GameObject buttonsContainer;

    /// <summary>
    /// Template button; it stays inactive, which is how OnHideComplete tells it apart from the
    /// clones.
    /// </summary>
    Button _buttonPrefab;
    Text _buttonPrefabText;

    [TranslationID]
    public string defaultConfirmText;
    
    LinkedList<UIMessageSet> _messages = new LinkedList<UIMessageSet>();

    bool _isShowing = false;
    
    protected override void Awake()
    {
        base.Awake();

        // If any reference is missing, setup stops early and the panel is left as it was set in
        // the scene.
        if(buttonsContainer == null || screenContentCanvasGroup == null)
        {
            Debug.LogWarning("ButtonContainer is required for UIMessageManager to work");
            return;
        }

        _buttonPrefab = buttonsContainer.GetComponentInChildren<Button>();
        if(_buttonPrefab == null)
        {
            Debug.LogWarning("There should be a button inside buttonsContainer to use as prefab for new buttons");
            return;
        }
        _buttonPrefabText = _buttonPrefab.GetComponentInChildren<Text>();
        if(_buttonPrefabText == null)
        {
            Debug.LogWarning("There should be a Text inside the button for UIMessageManager");
            return;
        }

        screenContentCanvasGroup.alpha = 0;
        screenContentCanvasGroup.gameObject.SetActive(false);
        _buttonPrefab.gameObject.SetActive(false);
    }

    public void Start()
    {
    }

    public void ShowMessage(string title, string message, UIMessageCallback callback = null)
    {
        // The single button is labelled with the translated defaultConfirmText and reports ID 0.
        ShowMessage(title, message, callback, new string[] {Translate.Get(defaultConfirmText)});
    }

    public void ShowMessage(string title, string message, UIMessageCallback callback, string button1Text, string button2Text)
    {
        ShowMessage(title, message, callback, new string[] {button1Text, button2Text});
    }

    public void ShowMessage(string title, string message, UIMessageCallback callback, string[] buttonsText)
    {
        UIMessageSet msg = new UIMessageSet { title = title, text = message};
        msg.buttonsText = new List<string>(buttonsText);
        msg.callback = callback;
        AddMessage(msg);
    }

    void AddMessage(UIMessageSet msg)
    {
        // While a message is up, new messages wait in arrival order.
        if(_isShowing)
        {
            _messages.AddLast(msg);
            return;
        }

        Show(msg);
    }

    void Show(UIMessageSet msg)
    {
        _isShowing = true;
        messageTitle.text = msg.title;
        messageText.text = msg.text;
        for(int i = 0; i< msg.buttonsText.Count; i++)
        {
            // The template's label is set before each clone, so each clone copies its own text.
            _buttonPrefabText.text = msg.buttonsText[i];
            var b = Object.Instantiate(_buttonPrefab, buttonsContainer.transform);

            
            UIMessageSet message = msg;
            // Copied per iteration because a lambda capturing i would see its final value: with 2
            // buttons, both would report 2.
            int buttonID = i;
            b.onClick.AddListener(
                () =>
                {
                    OnButtonPressed(message, buttonID);
                }
            );
            
            b.gameObject.SetActive(true);
        }

        screenContentCanvasGroup.alpha = 0;
        screenContentCanvasGroup.interactable = true;
        screenContentCanvasGroup.gameObject.SetActive(true);
        // Fades from 0 to fully visible over half a second.
        screenContentCanvasGroup.DOFade(1f, 0.5f);
    }

    void OnButtonPressed(UIMessageSet msg, int buttonID)
    {
        //ADDED A CALLBACK TO FIX INACCESIBLE VALUE IN HIDE (COROUTINE?)
        if (msg.callback != null)
            msg.callback(buttonID);

        // Blocks further clicks during the fade-out, so a message cannot report twice.
        screenContentCanvasGroup.interactable = false;
        Hide();
    }

    void Hide()
    {
        screenContentCanvasGroup.DOFade(0, 0.5f).OnComplete(OnHideComplete);
    }

    void OnHideComplete()
    {
        screenContentCanvasGroup.gameObject.SetActive(false);
        foreach(Transform t in buttonsContainer.transform)
        {
            // Only active children are clones; the inactive template is kept.
            if(t.gameObject.activeSelf)
            {
                Destroy(t.gameObject);
            }
        }

        // _isShowing is cleared only when no message is waiting.
        if(_messages.Count > 0)
        {
            var msg = _messages.First.Value;
            _messages.RemoveFirst();
            Show(msg);
        }
        else
        {
            _isShowing = false;
        }
    }

    /// <summary>
    /// Held by value, so copies share the same buttonsText list and callback.
    /// </summary>
    struct UIMessageSet
    {
        public string title;
        public string text;
        public List<string> buttonsText;
        public UIMessageCallback callback;
    }
}
