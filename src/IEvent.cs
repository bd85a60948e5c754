public delegate void DelIEventCalled();

/// <summary>
/// Something that can be fired from outside and tells its listeners when it fires.
/// </summary>
public interface IEvent
{
    event DelIEventCalled OnEventInvoked;
    void InvokeEvent();
}
