using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every IReusable child in turn, and keeps repeating while loop is set.
/// </summary>
public class VFXSystemChildren : MonoBehaviour,  IReusable
{
	List<IReusable> list;

	Coroutine playing;

	public bool loop;

	public float delayBetweenPlays = 1;

	public bool getUnactiveChildren = true;
	public bool makesChildrenReusable = true;

	#region IReusable Event
	public event IReusableEvent OnFinish;
	#endregion

	void Awake()
	{
		list = MakeList();
	}

	List<IReusable> MakeList()
	{
		// GetComponentsInChildren includes this object, hence the later exclusion and the length
		// minus one capacity.
		var childrenWithUnactive = GetComponentsInChildren<IReusable>(getUnactiveChildren);

		var toReturn = new List<IReusable>(childrenWithUnactive.Length - 1);

		foreach (var child in childrenWithUnactive)
		{
			//Not the system itself
			if (child != (IReusable)this)
			{
				toReturn.Add(child);
			}
		}

		return toReturn;
	}

	#region IReusable implementation
	public bool IsPlaying()
	{
		return playing != null;
	}

	public void MakeItReusable()
	{
		if (makesChildrenReusable)
		{
			foreach (var child in list)
			{
				//If it got destroyed, continue
				if (child.Equals(null))
				{
					continue;
				}

				child.MakeItReusable();
			}
		}
	}

	public void Play()
	{
		playing = StartCoroutine(PlayRoutine());
	}

	IEnumerator PlayRoutine()
	{
		// With loop off the children play once and OnFinish fires; with loop on it runs until Stop.
		do
		{
			foreach (var child in list)
			{
				//If it got destroyed, continue
				if (child.Equals(null))
				{
					continue;
				}

				// The delay comes before each child, so the first child also waits
				// delayBetweenPlays.
				yield return new WaitForSeconds(delayBetweenPlays);

				child.Play();
			}

			// A pass with no child left still waits a frame, so a loop cannot freeze the game.
			yield return null;
		} while(loop);
	
		if (OnFinish != null)
		{
			OnFinish();
		}

		playing = null;
	}

	/// <summary>
	/// Stopping ends the loop without raising OnFinish.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		playing = null;
	}

	Transform IReusable.transform
	{
		get { return base.transform; }
	}

	#endregion
}
