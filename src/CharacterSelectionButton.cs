/*
 * A character button that, when clicked or selected, pushes its own character to every collected
 * ICharacterSetHandler, such as other info panels. Awake wires the button events and gathers
 * handlers from handlerObjects, and AddHandler can register more later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CharacterSelectionButton : CharacterInfoShow
{
    public GameObject[] handlerObjects;
    public UnityEvent onBecomeActive;

    private List<ICharacterSetHandler> _handlers = new List<ICharacterSetHandler>();

    public bool handleOnSelection = true;
    public bool handleOnClick = true;

    private void Awake()
    {
        Button b = GetComponent<Button>();

        // onSelection exists only when the Button is a SelectionButton; with both flags on, each
        // route calls OnButtonClicked.
        if(handleOnSelection && b != null && b is SelectionButton)
        {
            (b as SelectionButton).onSelection.AddListener(OnButtonClicked);
        }

        if(handleOnClick && b != null)
        {
            b.onClick.AddListener(OnButtonClicked);
        }

        foreach(GameObject o in handlerObjects)
        {
            ICharacterSetHandler[] handlers = o.GetComponents<ICharacterSetHandler>();
            foreach(ICharacterSetHandler h in handlers)
            {
                // This component is itself a handler, so it is skipped to avoid pushing the
                // character back into itself.
                if(!h.Equals(this))
                {
                    _handlers.Add(h);
                }
            }
        }
    }

    private void OnButtonClicked()
    {
        foreach (ICharacterSetHandler h in _handlers)
        {
            h.SetCharacter(character);
        }
    }

    public void AddHandler(GameObject handler)
    {
        // Only the first handler on the object is added, with no duplicate check.
        ICharacterSetHandler h = handler.GetComponent<ICharacterSetHandler>();
        if (h != null)
        {
            _handlers.Add(h);
        }
    }
}
