/*
 * Shows a timed sequence of translated text lines as TextVFX instances stacked from an anchor
 * point. Play starts a coroutine that waits each entry's time, then puts its text in the first
 * idle instance or in a newly instantiated one. Each instance is offset along the camera's
 * rotation by padding plus one lineSize per entry index. IsPlaying reflects the coroutine, and
 * OnFinish fires after the last entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextVFXSystem : MonoBehaviour, IReusable
{
	public TextVFX prefab;

	public Transform where;

	public Vector3 padding;
	public Vector3 lineSize;

	public TextAndTime[] textsAndTimes;


	[System.Serializable]
	public struct TextAndTime
	{
		[TranslationID]
		[SerializeField]
		private string toPrint;
		/// <summary>
		/// This is the delay before this line appears, counted from the previous line; zero or less
		/// shows it at once.
		/// </summary>
		public float time;

		public string TranslatedText
		{
			get
			{
				return Translate.Get(toPrint);
			}
		}
	}

	List<TextVFX> _instances;
	private List<TextVFX> Instances
	{
		get
		{
			if (_instances == null)
			{
				_instances = new List<TextVFX>(1);
			}

			return _instances;
		}
	}
	
	Coroutine coroutine;


	private void PlayText(string toPrint, int index)
	{

		foreach (var instance in Instances)
		{
			if (instance.IsPlaying() == false)
			{
				StartInstance(instance, toPrint, index);
				return;
			}
		}

		// When no idle instance is found, the list grows by one; instances are only ever added.
		StartInstance(CreateInstance(prefab), toPrint, index);
		
	}

	private TextVFX CreateInstance(TextVFX prefab)
	{
		var instance = Instantiate(prefab);
		Instances.Add(instance);
		return instance;
	}

	private void StartInstance(TextVFX instance, string print, int index)
	{
		var cameraRotation = Quaternion.identity;
		if (Camera.main != null)
		{
			cameraRotation = Camera.main.transform.rotation;
		}
		instance.MakeItReusable();
		instance.SetText(print);
		// Example: with no camera rotation, padding (0,1,0), lineSize (0,-0.5,0) and index 2, the
		// text lands at where plus (0,0,0).
		instance.transform.position = where.position + (cameraRotation * padding) + (cameraRotation * lineSize * index);
		instance.Play();
	}

	private void Reset()
	{
		where = transform;
	}

	#region IReusable implementation
	public bool IsPlaying()
	{
		return coroutine != null;
	}

	public void MakeItReusable()
	{
	}

	public void Play()
	{
		coroutine = StartCoroutine(PlayRoutine());
	}

	IEnumerator PlayRoutine()
	{
		for (int i = 0; i < textsAndTimes.Length; i++)
		{
			var textAndTime = textsAndTimes[i];
			if (textAndTime.time > 0)
			{
				yield return new WaitForSeconds(textAndTime.time);
			}

			PlayText(textAndTime.TranslatedText, i);
		}

		coroutine = null;

		if (OnFinish != null)
		{
			OnFinish();
		}
	}

	public void Stop()
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
	}

	Transform IReusable.transform
	{
		get { return base.transform; }
	}

	public event IReusableEvent OnFinish;
	#endregion
}
