using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Button that also raises onSelection when it becomes the selected UI object.
/// </summary>
public class SelectionButton : Button
{
    public UnityEvent onSelection = new UnityEvent();

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        onSelection.Invoke();
    }
}
