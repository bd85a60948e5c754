using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Remembers that its object died (its HealthContainer's death) for the current playthrough only:
/// while the record lasts, the object is removed again whenever its room loads. The records live
/// in memory, are never written to a save file, and are forgotten by ClearRecords (when the
/// player dies).
/// </summary>
public class PlaythroughOnlySaver : MonoBehaviour
{
    private static readonly HashSet<string> _records = new HashSet<string>();

    public HealthContainer link;
    [SerializeField]
    private string _customSaveID = string.Empty;

    private string _saveID;

    public static void ClearRecords()
    {
        _records.Clear();
    }

    private void Awake()
    {
        _saveID = MakeSaveID();
        if (_records.Contains(_saveID))
            Destroy(gameObject);
    }

    private void OnEnable()
    {
        if (link != null)
            link.OnDie += OnLinkDeath;
    }

    private void OnDisable()
    {
        if (link != null)
            link.OnDie -= OnLinkDeath;
    }

    private void OnLinkDeath(HealthEffectType type, IHealthContainer health)
    {
        _records.Add(_saveID);
    }

    /// <summary>
    /// The custom id, or else the scene name plus the dotted hierarchy path, as Saver does.
    /// </summary>
    private string MakeSaveID()
    {
        if (!string.IsNullOrEmpty(_customSaveID))
            return _customSaveID;
        string id = gameObject.name;
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            id = parent.name + "." + id;
        return SceneManager.GetActiveScene().name + id;
    }
}
