/*
 * Binds a page to a culture, showing its native name with the first character upper-cased
 * ("español" becomes "Español") and applying any per-language text format.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LanguagePage : ScrollSnapPage
{
    public SmartCultureInfo cultureInfo;

    public Text textLanguage;

    public void SetPage(SmartCultureInfo culture)
    {
        cultureInfo = culture;
        // This one native name gets a fixed label instead of the capitalized one.
        if (culture.nativeName.Equals("中文 (台湾)"))
        {
            textLanguage.text = "繁體中文";
        }
        else
        {
            textLanguage.text = culture.nativeName.First().ToString().ToUpper() +
                                                        culture.nativeName.Substring(1);
        }
        
        var languageDependantTextProperties = textLanguage.GetComponent<LanguageDependantTextProperties>();

        if (languageDependantTextProperties != null)
        {
            languageDependantTextProperties.SetForceFormatForLanguage(culture.languageCode);
        }
    }
}
