using SmartLocalization;
using UnityEngine;

/// <summary>
/// Looks translation ids up in the current language. An empty id gives an empty text; an id the
/// language lacks gives the id itself, so the missing entry shows on screen, and logs a warning
/// naming the context (where the id is used).
/// </summary>
public static class Translate
{
    public static string Get(string id)
    {
        return Get(id, null);
    }

    public static string Get(string id, string context)
    {
        if (string.IsNullOrEmpty(id))
            return string.Empty;

        LanguageManager manager = LanguageManager.Instance;
        string text = manager != null ? manager.GetTextValue(id) : null;
        if (text != null)
            return text;

        Debug.LogWarning("Missing translation for \"" + id + "\"" + (string.IsNullOrEmpty(context) ? string.Empty : " (" + context + ")"));
        return id;
    }
}
