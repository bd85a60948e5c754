/*
 * Makes the attached Gun aim and fire continuously while this component is enabled, keeping its
 * current aim direction, and stops both when the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_AlwaysShoot : AI_Agent
{

    private Gun _gun;
    

    protected override void Awake()
    {
        base.Awake();
        _gun = GetComponent<Gun>();
    }


    protected override void OnEnable()
    {
        base.OnEnable();

        _gun.SetAim(_gun.AimDirection);
        _gun.StartAiming();
        _gun.StartFiring();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _gun.StopFiringAndAiming(true);
    }
}
