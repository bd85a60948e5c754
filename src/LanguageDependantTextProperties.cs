/*
 * Once at Start, applies a per-language font and size ratio to the sibling Text. The format comes
 * from the current language via LanguagePropertiesManager, or from a language code forced for this
 * text. SetForceFormatForLanguage changes that code and reformats immediately.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LanguageDependantTextProperties : MonoBehaviour
{
	public bool ignoreFontSize = false;
	[SerializeField] private string _forceFormatForLanguageCode = string.Empty;
	private int _originalFontSize;
	
	void Start ()
	{
		UpdateTextFormat();
	}

	void UpdateTextFormat()
	{
		LanguagePropertiesManager.TextFormat format;
		// An empty code means no override, so the current language decides.
		if(_forceFormatForLanguageCode == string.Empty)
			format = LanguagePropertiesManager.instance.GetTextFormatNeeded();
		else
			format = LanguagePropertiesManager.instance.GetTextFormatForLanguage(_forceFormatForLanguageCode);
		
		var textComp = GetComponent<Text>();
		if(format.font != null)
			textComp.font = format.font;
			
		// The ratio always applies to the size the text had before the first format, so formatting again
		// does not compound it.
		if(_originalFontSize == 0)
			_originalFontSize = textComp.fontSize;
		if(!ignoreFontSize)
			textComp.fontSize = Mathf.CeilToInt(_originalFontSize * format.sizeRatio);
    }

    public void SetForceFormatForLanguage(string langCode)
    {
        _forceFormatForLanguageCode = langCode;
        UpdateTextFormat();
    }
}
