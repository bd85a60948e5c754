using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sistema de partículas.
/// </summary>
public class VFXSystem : MonoBehaviour, IReusable
{
	[System.Serializable]
	public class VFXandTimes
	{
		[Header("Use VFXs or else")]
		public GameObject vfxPrefab;
		public bool useGlobalPool;

		[Header("Time is in order, use 0 to make it appear at the same time as the upper one")]
		public float timeToAppear;
		
		[Header("Leave null and it will be in this transform.")]
		public Transform whereToInstantiate;
		public bool sameParent;
		public bool whereToInstantiateIsParent;

		public bool useLocalRotation;
		public bool useLocalScale;

		public SoundEffect sfx;

		[Space(10)]
		public bool overridePositionEveryPlay = true;

		List<IReusable> instantiated = new List<IReusable>(1);

		Vector3 place;

		public void Play(Transform parent, Transform whereToInstantiateOverrider = null)
		{
			// Assigned permanently, so the first caller's transform stays the default on later
			// plays.
			if (whereToInstantiate == null)
			{
				whereToInstantiate = parent;
			}

			if (whereToInstantiateOverrider != null)
			{
				// An overrider also replaces the stored transform for later plays without one.
				whereToInstantiate = whereToInstantiateOverrider;
			}

			int idToPlayParticle = -1;

			for (int i = 0; i < instantiated.Count; i++)
			{
				var particle = instantiated[i];
				// A destroyed instance's slot is remembered so a new spawn refills it instead of
				// growing the list.
				if (particle.Equals(null))
				{
					idToPlayParticle = i;
					continue;
				}

				//When is not playing anymore
				if (particle.IsPlaying() == false)
				{
					// Recorded so LateUpdate can pin the instance to this spot while it plays.
					place = whereToInstantiate.position;
					if (overridePositionEveryPlay)
					{
						particle.transform.position = whereToInstantiate.position;
						// Local rotation and scale are only meaningful when the instance shares
						// the anchor's parent space.
						particle.transform.rotation = useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation;
						particle.transform.localScale = useLocalScale ? whereToInstantiate.localScale : whereToInstantiate.lossyScale;
					}
					particle.Play();
					sfx.PlaySound(whereToInstantiate);
					return;
				}
			}

			Transform ptransform;
			IReusable p;

			if (useGlobalPool)
			{
				p = ObjectPoolingManager.instance.GetFromPool(vfxPrefab, whereToInstantiate.position, useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation, whereToInstantiate, false);

				ptransform = p.transform;
			}
			else
			{
				//If there is no place free, instantiate a new particle.
				var particle = Object.Instantiate(vfxPrefab, whereToInstantiate.position, useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation);

				p = particle.GetComponent<IReusable>();
				ptransform = particle.transform;
			}

			// Scale is applied before reparenting, so SetParent keeps the resulting world scale.
			ptransform.localScale = useLocalScale ? whereToInstantiate.localScale : whereToInstantiate.lossyScale;

			//This or isn't
			if (sameParent || whereToInstantiateIsParent)
			{
				//If is the opposite, then is the same setting
				if (whereToInstantiateIsParent)
				{
					ptransform.SetParent(whereToInstantiate);
				}
				else
				{
					ptransform.SetParent(parent);
				}
			}

			place = whereToInstantiate.position;

			// A prefab without an IReusable component is spawned but never tracked or replayed.
			if (p != null)
			{
				p.MakeItReusable();
				p.Play();
				sfx.PlaySound(whereToInstantiate);

				if (idToPlayParticle == -1)
				{
					instantiated.Add(p);
				}
				else
				{
					instantiated[idToPlayParticle] = p;
				}
			}
		}

		public void Stop()
		{
			foreach (var particle in instantiated)
			{
				particle.Stop();
			}
		}

		/// <summary>
		/// Only runs when called from outside; it keeps playing instances fixed at the last spawn
		/// spot.
		/// </summary>
		public void LateUpdate()
		{
			foreach (var particle in instantiated)
			{
				if (particle.IsPlaying())
				{
					particle.transform.position = place;
				}
			}
		}
	}

	/// <summary>
	/// Play over time is made to play all of the VFXs in order, but can be changed to 'only play one of the VFXS'.
	///<example>
	/// Example:
	/// public void Awake()
	/// {
	/// 	vfx.style = MultipleVFXsStyle.OneOfThemRandomly;
	/// }
	/// </example>
	/// </summary>
	public enum MultipleVFXsStyle
	{
		AllInOrder,
		OneOfThemRandomly
	}

	public bool playOnEnable;


	[Space(10)]
	public VFXandTimes[] vfxs;
	public MultipleVFXsStyle style;

	/// <summary>
	/// Cleared when the coroutine ends; overlapping plays clear it as soon as the first one
	/// finishes.
	/// </summary>
	bool playing;

	public event IReusableEvent OnFinish;

	public void OnEnable()
	{
		if (playOnEnable)
		{
			Play();
		}
	}

	/// <summary>
	/// Disabling ends the sequence without raising OnFinish, and playing stays true.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

	[Button]
	public virtual void Play()
	{
		Play(null);
	}

	/// <summary>
	/// Starts to spawn particles
	/// </summary>
	/// <param name="where">Where to spawn particles relative to.</param>
	public virtual void Play(Transform where)
	{
		// Coroutines cannot start on inactive objects, so the call is dropped instead.
		if (enabled == false || gameObject.activeInHierarchy == false)
		{
			return;
		}

		playing = true;
		StartCoroutine(PlayVFXOverTime(where));
	}

	public void Stop()
	{
		foreach (var vfx in vfxs)
		{
			vfx.Stop();
		}
		// The timed sequence ends too, so no later entry spawns.
		StopAllCoroutines();
		playing = false;
	}

	/// <summary>
	/// A coroutine to play the VFXs in time.
	/// </summary>
	/// <param name="where">Where to place the VFXs</param>
	IEnumerator PlayVFXOverTime(Transform where = null)
	{
		foreach (var vfx in AllVFXs())
		{
			//Wait until it appears.
			if (vfx.timeToAppear > 0)
			{
				yield return new WaitForSeconds(vfx.timeToAppear);
			}

			vfx.Play(transform, where);
		}

		// Fires once the last entry has spawned, not when its effects have ended.
		InvokeFinish();
		playing = false;
	}

	protected void InvokeFinish()
	{
		if (OnFinish != null)
		{
			OnFinish();
		}
	}

	/// <summary>
	/// Gets the vfxs in the fashion chosen.
	/// </summary>
	/// <returns>The vfxs that are meant to be played now.</returns>
	protected virtual IEnumerable<VFXandTimes> AllVFXs()
	{
		switch (style)
		{
			case MultipleVFXsStyle.AllInOrder:
				foreach (var vfx in vfxs)
					yield return vfx;
				//It's done

				yield break;
			case MultipleVFXsStyle.OneOfThemRandomly:
				// Uses VFXLength so subclasses exposing more entries are included.
				var randomPlace = Random.Range(0, VFXLength);
				yield return vfxs[randomPlace];
				
				yield break;
			default:
				yield break;
		}
	}

	/// <summary>
	/// The length of the particles. In case the class overrides it to have more.
	/// </summary>
	/// <value>The length of the particles.</value>
	protected virtual int VFXLength
	{
		get
		{
			return vfxs.Length;
		}
	}

	#region IReusable implementation

	public bool IsPlaying()
	{
		return playing;
	}

	public void MakeItReusable()
	{
	}

	#endregion

	#region IReusable implementation
	Transform IReusable.transform
	{
		get { return base.transform; }
	}
	#endregion
}
