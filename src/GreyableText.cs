/*
 * Switches a required Text, and an optional Shadow on the same object, between two serialized
 * property sets for the normal and greyed states. Awake caches both components and applies the
 * normal set, so the text starts ungreyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GreyableText : MonoBehaviour, IGreyable
{
	Text text;
	Shadow shadow;

	[System.Serializable]
	public class TextProperties
	{
		[TranslationID] public string translatedText;
		public Color color = Color.white;
		public Color shadowColor = new Color(0, 0, 0, 0);

		public void SetProperties(Text text, Shadow shadow = null)
		{
			text.text = translatedText;
			text.color = color;

			// The Shadow is optional; without one, only the text and its colour change.
			if (shadow != null)
			{
				shadow.effectColor = shadowColor;
			}
		}
	}
	public TextProperties whenNotGrayed;
	public TextProperties whenGrayed;
	
	private void Awake()
	{
		text = GetComponent<Text>();
		shadow = GetComponent<Shadow>();
		SetGrayed(false);
	}

	public void SetGrayed(bool grayed)
	{
		if (grayed)
		{
			whenGrayed.SetProperties(text, shadow);
		}
		else
		{
			whenNotGrayed.SetProperties(text, shadow);
		}
	}
}
