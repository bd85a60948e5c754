using UnityEngine;

/// <summary>
/// Marks a string field as holding a translation id (a key of the language files), to be read
/// through Translate.Get.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class TranslationIDAttribute : PropertyAttribute
{
}
