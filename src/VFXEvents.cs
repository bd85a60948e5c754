/*
 * Relays the OnFinish event of an IReusable found on whereToGetFrom into a UnityEvent, subscribing
 * only while enabled.
 */
using UnityEngine;

using UnityEngine.Events;

public class VFXEvents : MonoBehaviour
{
	public Transform whereToGetFrom;
	public UnityEvent onFinishVFX;
	IReusable vfx;

	void Reset()
	{
		if (whereToGetFrom == null)
		{
			whereToGetFrom = transform;
		}
	}

	void Awake()
	{
		if (whereToGetFrom != null)
		{
			vfx = whereToGetFrom.GetComponent<IReusable>();
		}
	}

	void OnEnable()
	{
		// Equals(null) also catches a destroyed Unity object behind the interface reference.
		if (vfx == null || vfx.Equals(null))
			return;

		vfx.OnFinish += OnJointVFXFinish;
	}

	void OnDisable()
	{
		if (vfx == null || vfx.Equals(null))
			return;

		vfx.OnFinish -= OnJointVFXFinish;
	}

	void OnJointVFXFinish()
	{
		onFinishVFX.Invoke();
	}
}
