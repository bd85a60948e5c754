/*
 * Forwards Play and Stop to whatever IReusable the base Get returns.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IVFXCatcher : ComponentCatcher<IReusable>
{
	public void Play()
	{
		Get().Play();
	}

	public void Stop()
	{
		Get().Stop();
	}
}
