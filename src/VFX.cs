/*
 * Represents a visual effect whose lifetime is the GameObject's active state. Play restarts it by
 * toggling the object, IsPlaying reads activeSelf, and Stop deactivates it. Finish raises OnFinish
 * and then the one-shot callback given to Play, and after that destroys, deactivates or keeps the
 * object according to the two flags. MakeItReusable switches it to deactivation so that pooled
 * instances survive.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Representa un efecto visual.
/// </summary>
public class VFX : MonoBehaviour, IReusable
{
	[Header("On finish")]
	public bool dontDoAnything;

	public bool onlyDeactivate;

	public CopyPasteRenderer toCopy;

	[System.Serializable]
	public class CopyPasteRenderer
	{
		public Image[] copyToImage;
		public SpriteRenderer[] copyToRenderer;

		public void CopyRenderer(Sprite texture, Color color)
		{
			foreach (var image in copyToImage)
			{
				image.sprite = texture;
				image.color = color;
			}
			foreach (var item in copyToRenderer)
			{
				item.sprite = texture;
				item.color = color;
			}
		}
	}

	/// <summary>
	/// Termina el efecto visual.
	/// </summary>
	public void Finish()
	{
		if (OnFinish != null)
		{
			OnFinish();
		}

		if (OnFinishTemp != null)
		{
			OnFinishTemp();
			// The callback is cleared after running, so one passed to Play(whenItFinishes) fires
			// once.
			OnFinishTemp = null;
		}
		
		if (!dontDoAnything)
		{
			if (onlyDeactivate)
			{
				gameObject.SetActive(false);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Reproduce el efecto visual.
	/// </summary>
	public virtual void Play()
	{
		if (gameObject.activeSelf == true)
		{
			// Deactivating first makes the enable callbacks run again on an object that is already
			// active, which restarts the effect.
			gameObject.SetActive(false);
		}

		gameObject.SetActive(true);
	}

	public virtual void Play(IReusableEvent whenItFinishes)
	{
		OnFinishTemp += whenItFinishes;
		Play();
	}

	public virtual bool IsPlaying()
	{
		return gameObject.activeSelf;
	}

	public virtual void Stop()
	{
		gameObject.SetActive(false);
	}

	public void MakeItReusable()
	{
		onlyDeactivate = true;
	}

	public void CopyRenderer(Sprite texture)
	{
		toCopy.CopyRenderer(texture, Color.white);
	}

	public void CopyRenderer(Sprite texture, Color color)
	{
		toCopy.CopyRenderer(texture, color);
	}

	#region IReusable implementation
	Transform IReusable.transform
	{
		get { return base.transform; }
	}

	public event IReusableEvent OnFinish;
	private event IReusableEvent OnFinishTemp;
	#endregion
}
