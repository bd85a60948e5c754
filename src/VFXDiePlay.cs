/*
 * Asks the VFXManager singleton to play an effect type at positionTransform's position on Start,
 * on enable, or on demand.
 */
using UnityEngine;

public class VFXDiePlay : MonoBehaviour
{
	public bool playOnEnabled;
	public bool playOnStart;

	public VFXManager.VFXType type;
	public Transform positionTransform;

	public void Start()
	{
		if (playOnStart)
		{
			Play();
		}
	}

	public void OnEnable()
	{
		if (playOnEnabled)
		{
			Play();
		}
	}

	[Button]
	public void Play()
	{
		if (VFXManager.instance != null)
		{
			VFXManager.instance.Play(positionTransform.position, type);
		}
	}
}
