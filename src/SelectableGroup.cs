using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A group of UI selectables; GetFirstSelectable names the one that should get focus first.
/// </summary>
public class SelectableGroup : MonoBehaviour
{
    /// <summary>
    /// The first interactable selectable among the active children.
    /// </summary>
    public virtual Selectable GetFirstSelectable()
    {
        foreach (Selectable s in GetComponentsInChildren<Selectable>())
        {
            if (s.interactable)
                return s;
        }
        return null;
    }
}
