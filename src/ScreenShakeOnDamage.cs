/*
 * Shakes the camera when the IHealthContainer on this object loses health. Awake sorts the rules
 * by minDamageTo from highest to lowest. The first rule the damage reaches is therefore the one
 * with the highest threshold met, and only that rule is played.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
 
[RequireComponent(typeof(IHealthContainer))]
public class ScreenShakeOnDamage : MonoBehaviour
{
    [System.Serializable]
    class ShakeData
    {
        public Vector3 strength;
        public float duration;
        public Ease ease = Ease.OutCirc;
    }

    [System.Serializable]
    class ShakeWhen
    {
        public float minDamageTo;
        public ShakeData shake;
    }

    [SerializeField]
    List<ShakeWhen> behaviour;

    IHealthContainer health;

    private void Awake()
    {
        health = GetComponent<IHealthContainer>();

        behaviour = behaviour.OrderByDescending(x => x.minDamageTo).ToList();
    }

    private void OnEnable()
    {
        health.OnHealthChange += OnHealthChange;
    }

    private void OnDisable()
    {
        health.OnHealthChange -= OnHealthChange;
    }

    /// <summary>
    /// Heals are negated, so only a positive loss of health triggers a shake, and zero does
    /// nothing.
    /// </summary>
    void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        float damage = amount;
        if(type == HealthEffectType.Heal)
        {
            damage = -damage;
        }

        if(damage > 0)
        {
            OnDamage(damage);
        }

    }

    void OnDamage(float amount)
    {
        foreach(ShakeWhen shakeWhen in behaviour)
        {
            // Example: rules at 10 and 3. Damage 5 skips the 10 rule and plays the 3 rule, while
            // damage 2 plays none. Rules with zero duration are skipped and the search continues.
            if(amount >= shakeWhen.minDamageTo && shakeWhen.shake.duration > 0)
            {
                CameraMovement.instance.ScreenShake(shakeWhen.shake.strength, shakeWhen.shake.duration, shakeWhen.shake.ease);
                return;
            }
        }
    }
}
