/*
 * On each health change, heal or damage, punches the scale of every listed transform at once. Any
 * earlier sequence is completed first, so its tweens reach their end values before the new punch
 * starts. The punch is the same on each axis: punchScale, over 0.1 s, with 10 vibrations.
 */
using DG.Tweening;
using UnityEngine;

public class PunchScaleOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
    public Transform[] feedbacks;
    public float punchScale = 0.1f;
    private Sequence _tweener;
    private Color _oldColor;


    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        if (_tweener != null)
            _tweener.Complete();

        _tweener = DOTween.Sequence();

        foreach (var feedback in feedbacks)
        {        
            _tweener.Insert(0f, feedback.transform.DOPunchScale(Vector3.one  * punchScale, 0.1f, 10));
        }

        _tweener.Play();
    }
}
