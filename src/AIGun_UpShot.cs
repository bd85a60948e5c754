/*
 * On each physics step, aims the Gun along the up axis of whereToGetRotationFrom, rotated by
 * offsetRotationZ degrees. It then starts aiming and firing, either in every state or only while
 * Unity reports this object's renderer as visible to a camera, and it stops when the renderer
 * leaves view.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_UpShot : AI_Agent
{
	public enum ShootStyle
	{
		Always,
		WhenInScreen
	}

	private Gun gun;

	public Transform whereToGetRotationFrom;

	public float offsetRotationZ;

	private bool visible;

	public ShootStyle whenToShoot;

	private void Start()
	{
		gun = GetComponent<Gun>();

		// Falls back to this object's own rotation when no source transform is assigned.
		if (whereToGetRotationFrom == null)
		{
			whereToGetRotationFrom = transform;
		}
	}

	public void FixedUpdate()
	{
		UpdateAim();
		UpdateShoot();
	}

	private void UpdateAim()
	{
		Vector3 aim = whereToGetRotationFrom.up;

		if (offsetRotationZ != 0)
		{
			aim = Quaternion.Euler(0f, 0f, offsetRotationZ) * aim;
		}

		gun.SetAim(aim, 1f);
	}

	public void OnBecameVisible()
	{
		visible = true;
	}

	public void OnBecameInvisible()
	{
		visible = false;
	}

	private void UpdateShoot()
	{
		switch (whenToShoot)
		{
			case ShootStyle.Always:
				if (!gun.IsFiring())
				{
					gun.StartAiming();
					gun.StartFiring();
				}
				break;
			case ShootStyle.WhenInScreen:
				if (!gun.IsFiring() && visible)
				{
					gun.StartAiming();
					gun.StartFiring();
				}
				if (gun.IsFiring() && !visible)
				{
					gun.StopFiringAndAiming(false);
				}
				break;
		}
	}
}
