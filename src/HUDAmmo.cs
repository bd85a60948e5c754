/*
 * Drives an ammo gauge from the player's gun. Awake fetches the gun once from the GameManager
 * singleton, and the change handler is attached only while enabled. Each change resizes the border
 * by pixelsPerAmmo per maximum round and sets the fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDAmmo : Switchable {
	public float pixelsPerAmmo;

	public UnityEngine.UI.Image border, fill;

	private AmmoGun playerGun;

	protected override void Awake() {
		base.Awake();

		playerGun = PersistentSingleton<GameManager>.instance.GetPlayer().Gun;
	}
	public override void OnEnable() {
		base.OnEnable();
		playerGun.OnAmmoChange += OnAmmoChange;
	}
	public override void OnDisable() {
		base.OnDisable();
		playerGun.OnAmmoChange -= OnAmmoChange;
	}
	private void OnAmmoChange(AmmoGun gun)
	{
		SetMaxAmmo(gun);
		SetAmmo(gun);
	}
	private void SetMaxAmmo(AmmoGun gun) {
		border.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pixelsPerAmmo * gun.maxAmmo);
	}
	private void SetAmmo(AmmoGun gun) {
		// The fill is one minus the ammo ratio, so it grows as ammo is spent.
		fill.fillAmount = 1 - (gun.ammo / gun.maxAmmo);
	}
}
