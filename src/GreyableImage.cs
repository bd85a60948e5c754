/*
 * Swaps the required Image's sprite between two assigned sprites through the IGreyable SetGrayed
 * call; Awake must run first to cache the Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GreyableImage : MonoBehaviour, IGreyable
{
	Image img;

	public Sprite imageOnEnabled, imageOnDisabled;

	private void Awake()
	{
		img = GetComponent<Image>();
	}

	public void SetGrayed(bool grayed)
	{
		if (grayed)
		{
			img.sprite = imageOnDisabled;
		}
		else
		{
			img.sprite = imageOnEnabled;
		}
	}
}
