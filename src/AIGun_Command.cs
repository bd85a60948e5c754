/*
 * Fires one projectile from the Gun, aimed at aimDir's position, each time ShootCommand is called.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_Command : AI_Agent
{
	public Projectile projectilePrefab;
	public Transform aimDir;

	private Gun _gun;

	private void Start()
	{
		_gun = GetComponent<Gun>();
	}

	public void ShootCommand()
	{
		_gun.SetAim(aimDir.position);
		_gun.Shoot(projectilePrefab, 0f, 0f);
	}
}
