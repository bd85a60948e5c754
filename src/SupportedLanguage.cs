/*
 * Wraps a serialized language code, exposed read-only through Value.
 */
using UnityEngine;

[System.Serializable]
public class SupportedLanguage {

  [SerializeField]
  private string languageCode;

  public string Value {
    get {
      return languageCode;
    }
  }	
}
