using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A component holding a UnityEvent set up in the inspector; InvokeEvent runs it and then tells
/// the IEvent listeners.
/// </summary>
public class GeneralUnityEvent : MonoBehaviour, IEvent
{
    public UnityEvent unityEvent = new UnityEvent();

    public event DelIEventCalled OnEventInvoked;

    public void InvokeEvent()
    {
        if (unityEvent != null)
            unityEvent.Invoke();
        if (OnEventInvoked != null)
            OnEventInvoked();
    }
}
