/*
 * Maps language codes to text formats (font plus size ratio) and caches the format for the
 * currently loaded language. While enabled, it listens for language changes and recomputes the
 * cache, which text components read through GetTextFormatNeeded.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class LanguagePropertiesManager : PersistentSingleton<LanguagePropertiesManager> {
  [System.Serializable]
  public class LanguageTextFormat {
    public SupportedLanguage languageToApply;
    public TextFormat textFormat;
  }

  [System.Serializable]
  public class TextFormat {
    public Font font;
    public float sizeRatio = 1f;
  }

  public List<LanguageTextFormat> languageTextFormats;
  public TextFormat defaultTextFormat;

  private void OnEnable() {
    LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    UpdateCurrentLanguageProperties(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
  }

  private void OnDisable() {
    
    // LanguageManager may already be gone when this is disabled, so unsubscribe only if it still
    // exists.
    if(LanguageManager.Instance != null) {
      LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
      
    }
  }

  private void OnChangeLanguage(LanguageManager manager) {
    UpdateCurrentLanguageProperties(manager.CurrentlyLoadedCulture.languageCode);
  }

  void UpdateCurrentLanguageProperties(string langCode) {
    textFormatNeeded = GetTextFormatForLanguage(langCode);
  }

  private TextFormat textFormatNeeded;

  public TextFormat GetTextFormatNeeded() {
    // The cache stays null until the first OnEnable, so the default format is used until then.
    if(textFormatNeeded != null)
      return textFormatNeeded;

    return defaultTextFormat;
  }

  public TextFormat GetTextFormatForLanguage(string langCode) {
		TextFormat format = defaultTextFormat;
    // The first entry with a matching code wins; an unknown code falls back to defaultTextFormat.
    foreach(LanguageTextFormat tf in languageTextFormats) {
            if(langCode == tf.languageToApply.Value) {
        format = tf.textFormat;
        break;
      }
    }

		return format;
  }
}
