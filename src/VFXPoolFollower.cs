/*
 * Takes an instance of vfx from ObjectPoolingManager, passing this transform, when enabled, and
 * stops it when disabled; each step can be switched off.
 */
using UnityEngine;

public class VFXPoolFollower : MonoBehaviour
{
	public GameObject vfx;

	public IReusable instance;

	public bool startVFXOnEnable = true;
	public bool stopVFXOnDisable = true;

	public void StopVFX()
	{
		if(instance != null && instance.Equals(null) == false)
		{
			instance.Stop();
		}
	}

	public void StartVFX()
	{
		instance = ObjectPoolingManager.instance.GetFromPool (vfx, transform, true);
	}

	void OnEnable()
	{
		if(startVFXOnEnable)
		{
			StartVFX();
		}
	}

	void OnDisable()
	{
		if(stopVFXOnDisable)
		{
			StopVFX();
		}
	}
}
