using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LanguageDependantTextProperties : MonoBehaviour
{
	public bool ignoreFontSize = false;
	[SerializeField] private string _forceFormatForLanguageCode = string.Empty;
	
	void Start ()
	{
		UpdateTextFormat();
	}

	void UpdateTextFormat()
	{
		LanguagePropertiesManager.TextFormat format;
		// An empty code means follow the current language; anything else pins this text to that
		// language's format.
		if(_forceFormatForLanguageCode == string.Empty)
			format = LanguagePropertiesManager.instance.GetTextFormatNeeded();
		else
			format = LanguagePropertiesManager.instance.GetTextFormatForLanguage(_forceFormatForLanguageCode);
		
		var textComp = GetComponent<Text>();
		if(format.font != null)
			textComp.font = format.font;
			
		if(!ignoreFontSize)
			textComp.fontSize = Mathf.CeilToInt(textComp.fontSize * format.sizeRatio);
    }

    public void SetForceFormatForLanguage(string langCode)
    {
        _forceFormatForLanguageCode = langCode;
        UpdateTextFormat();
    }
}
