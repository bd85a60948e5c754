/*
 * Replays the VFXSystem on the same object from Update. A countdown fires playsAtTheSameTime
 * plays, then resets to timeBetweenPlays plus a random extra. Enabling zeroes the countdown, so
 * plays begin on the first frame. It can also tween the interval with DOTween and invoke
 * afterTweening at the end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(VFXSystem))]
public class VFXSystemPlayOverTime : MonoBehaviour
{
	VFXSystem system;

	public float timeBetweenPlaysRandomRange;

	float count;

	public int playsAtTheSameTime = 1;

	public float timeBetweenPlays = 1;

	public Transform locationOverrider;

	public bool tweenTheTimesOnEnable;
	public TweenTimeValues tweenValues;

	[System.Serializable]
	public class TweenTimeValues
	{
		public UnityEvent afterTweening;
		public float beginTimeBetweenPlays = 0.5f;
		public float endTimeBetweenPlays = 0.2f;
		public float duration = 1;
		public Ease easeFunc = Ease.InQuad;
	}

	Tweener tweener;

	void Awake()
	{
		system = GetComponent<VFXSystem>();
	}

	void OnEnable()
	{
		count = 0;
		if(tweenTheTimesOnEnable)
		{
			Tween();
		}
	}

	public void OnDisable()
	{
		tweener.Kill();
	}

	void Update()
	{
		count -= Time.deltaTime;
		if (count <= 0)
		{
			// Example: timeBetweenPlays 1 with a random range of 0.5 gives a next wait between 1
			// and 1.5 seconds.
			count = timeBetweenPlays + Random.Range(0, timeBetweenPlaysRandomRange);

			for (int i = 0; i < playsAtTheSameTime; i++)
			{
				Play();
			}
		}
	}

	public void Tween()
	{
		if (tweenValues != null)
		{
			if (tweener != null && tweener.IsPlaying())
			{
				// Completing a running tween fires its afterTweening before the new tween starts.
				tweener.Complete();
			}
			timeBetweenPlays = tweenValues.beginTimeBetweenPlays;

			tweener = DOTween.To(() => timeBetweenPlays, x => timeBetweenPlays = x, tweenValues.endTimeBetweenPlays, tweenValues.duration).SetEase(tweenValues.easeFunc).OnComplete(delegate () { tweenValues.afterTweening.Invoke(); });
		}
	}

	public void Play()
	{
		if (locationOverrider == null)
		{
			system.Play();
		}
		else
		{
			system.Play(locationOverrider);
		}
	}
}
