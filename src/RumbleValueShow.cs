/*
 * UI text fields for showing rumble frequencies and amplitudes, with colours for the ends of the
 * amplitude range.
 */
using UnityEngine;
using UnityEngine.UI;


public class RumbleValueShow : MonoBehaviour {
	public Text frequencyHigh;
	public Text frequencyLow;
	public Text amplitudeHigh;
	public Text amplitudeLow;

	public Color amplitudeMaxColor = Color.red;
	public Color amplitudeMinColor = Color.white;
}
