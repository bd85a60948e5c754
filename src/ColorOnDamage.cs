/*
 * On each health change, tints every renderer with the heal or damage colour and tweens it back to
 * its previous colour over 0.5 s. Optional scale punch and position shake play alongside it, all
 * inserted at time 0 into one DOTween Sequence.
 */
using DG.Tweening;
using UnityEngine;

public class ColorOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
    public SpriteRenderer[] feedbacks;
    public float punchScale = 0.1f;
    public float shakeStrength = 0.1f;
    public Color damageColor = Color.red;
    public Color healColor = Color.green;
    private Sequence _tweener;
    private Color _oldColor;


    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // Completing the previous sequence jumps its tweens to their end values before _oldColor
        // is read, so a quick second hit captures the restored colour rather than the tint.
        if (_tweener != null)
            _tweener.Complete();

        _tweener = DOTween.Sequence();
        // The sequence id is the first renderer's transform, so feedbacks needs at least one
        // element.
        _tweener.SetId(feedbacks[0].transform);

        foreach (var feedback in feedbacks)
        {
            _oldColor = feedback.color;


            feedback.color = type == HealthEffectType.Heal ? healColor : damageColor;
            _tweener.Insert(0f, DOTween.To(() => feedback.color, color => feedback.color = color, _oldColor, 0.5f));

            if (punchScale > 0f)
            {
                // The punch is relative to current scale: a local scale of 2 with punchScale 0.1
                // punches by 0.2 per axis.
                _tweener.Insert(0f, feedback.transform.DOPunchScale((feedback.transform.localScale) * punchScale, 0.1f, 10));
            }

            if (shakeStrength > 0f)
            {
                // The shake is six times shakeStrength on x and y, with none on z.
                _tweener.Insert(0f, feedback.transform.DOShakePosition(0.4f, new Vector3(shakeStrength*6, shakeStrength*6, 0f), 100, 90f, false));
            }
        }

        _tweener.Play();
    }
}
