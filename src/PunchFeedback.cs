/*
 * Plays a sound and a DOTween scale punch on a target transform. The tween settings remember the
 * target's first seen scale and restore it before each punch, so repeated punches start from the
 * same size.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class PunchFeedbackInspector
{
    public Vector3 tweenPunch;
    public float tweenDuration = 0.25f;
    public Ease tweenEase = Ease.OutElastic;
    public int tweenVibrato = 10;
    public float tweenElasticity = 1f;

    private Vector3 initialValue = -Vector3.one;

    public void Tween(Transform t)
    {
        // The value -Vector3.one marks that no scale has been captured yet.
        if(initialValue == -Vector3.one)
        {
            initialValue = t.localScale;
        }

        t.localScale = initialValue;
        // A zero duration or zero punch vector only restores the scale.
        if(tweenDuration > 0 && tweenPunch.sqrMagnitude > 0)
        {
            t.DOPunchScale(tweenPunch, tweenDuration, tweenVibrato, tweenElasticity).SetEase(tweenEase);
        }
    }
}

public class PunchFeedback : MonoBehaviour
{
    public Transform toPunch;
    public SoundEffect sfx_onPunch;

    public PunchFeedbackInspector punchTween;

    private void Reset()
    {
        toPunch = transform;
    }

    public void Punch()
    {
        sfx_onPunch.PlaySound(toPunch);
        punchTween.Tween(toPunch);
    }

    
}
