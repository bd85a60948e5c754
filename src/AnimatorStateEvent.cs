/// <summary>
/// What happened to an animator state. Enter is another name for OnEnter.
/// </summary>
public enum AnimatorStateEvent
{
    OnEnter,
    OnExit,
    Enter = OnEnter
}

public delegate void AnimatorStateEventHandler(AnimatorStateEvent evt);
