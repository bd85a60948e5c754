/*
 * Replays the VFXSystem on the same object a set number of times, timeBetweenThem seconds apart,
 * optionally on enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(VFXSystem))]
public class VFXSystemPlayMultipleTimes : MonoBehaviour
{
	VFXSystem vfx;

	public bool doOnEnable;

	public int numberOfTimes = 3;

	public float timeBetweenThem = 0.5f;

	private void Awake()
	{
		vfx = GetComponent<VFXSystem>();
	}

	private void OnEnable()
	{
		if(doOnEnable)
		{
			PlayMultipleTimes();
		}
	}

	[Button]
	public void PlayMultipleTimes()
	{
		StartCoroutine(PlayMultipleTimesRoutine(numberOfTimes));
	}

	public void PlayMultipleTimes(int specificAmount)
	{
		StartCoroutine(PlayMultipleTimesRoutine(specificAmount));
	}

	IEnumerator PlayMultipleTimesRoutine(int amountOfTimes)
	{
		// Example: with 3 and the default spacing, it plays at 0, 0.5 and 1 seconds; zero or a
		// negative count plays nothing. Overlapping calls run side by side.
		for(int i = 1; i <= amountOfTimes; ++i)
		{
			vfx.Play();
			yield return new WaitForSeconds(timeBetweenThem);
		}
	}
}
