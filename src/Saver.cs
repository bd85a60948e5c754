/*
 * Records in the SaveManager that an object was destroyed and acts on that record when the scene
 * loads again. Awake builds the save key from a custom id or from the scene name and hierarchy
 * path. If that key is already stored, AlreadySaved runs the chosen WhenDestroy action. The death
 * is written when the linked HealthContainer dies, or on disable or destroy when those switches
 * are set, but not by an object that was loaded as dead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Saver : MonoBehaviour {

    public HealthContainer link;

    public Custom customWhatToDo;

    [Header("When to save")]
    public bool saveOnContainerDeath;
    public bool saveOnDestroy;
    public bool saveOnDisable;

    [ReadOnly]
    public string _saveID;
    [SerializeField]
    private string _customSaveID;

    private bool loadedDead = false;

    public bool temporary = true;

    public enum WhenDestroy {
        Nothing = 0,
        Destroy_GameObject,
        Deactivate_GameObject,
        Use_HealthContainer_Destroy,
        Custom
    }

    [System.Serializable]
    public class Custom {
        public UnityEvent onLoadedDead;
        public GameObject[] toDestroy;
        public MonoBehaviour[] toDisable;

        public void DoCustom() {
            onLoadedDead.Invoke();
            foreach (var item in toDestroy) {
                Destroy(item);
            }
            foreach (var item in toDisable) {
                item.enabled = false;
            }
        }

    }

    [Header("If it's already destroyed, what to do?")]
    public WhenDestroy whatToDoWhenDestroy = WhenDestroy.Destroy_GameObject;

    /// <summary>
    /// In the editor, a HealthContainer found among the children, inactive ones included, turns on
    /// saving at its death and uses its own Destroy as the action.
    /// </summary>
    private void Reset() {
        if (link == null) {
            link = GetComponentInChildren<HealthContainer>(true);
            if (link != null) {
                saveOnContainerDeath = true;
                whatToDoWhenDestroy = WhenDestroy.Use_HealthContainer_Destroy;
            }
        }
    }

    protected virtual void Awake() {
        SetUniqueSaveID();
        CheckSavedDeath();
    }

    private void OnEnable() {
        if (link != null && saveOnContainerDeath) {
            link.OnDie += OnLinkDeath;
        }
    }

    private void OnDisable() {
        if (link != null && saveOnContainerDeath) {
            link.OnDie -= OnLinkDeath;
        }
        if (saveOnDisable) {
            SaveDeath();
        }
    }

    public void OnDestroy() {
        if (saveOnDestroy) {
            SaveDeath();
        }
    }

    void OnLinkDeath(HealthEffectType type, IHealthContainer health) {
        SaveDeath();
    }

    private void SetUniqueSaveID() {

        // A non-empty custom id wins. Otherwise the key is the dotted name path from the root with
        // the scene name in front and no separator, so scene "Level1" with Root/Enemy gives
        // "Level1Root.Enemy". Objects with the same path share one key.
        if (_customSaveID != string.Empty) {
            _saveID = _customSaveID;
        } else {
            var id = gameObject.name;
            Transform parent = this.transform.parent;
            while (parent != null) {
                id = parent.name + "." + id;
                parent = parent.parent;
            }
            _saveID = SceneManager.GetActiveScene().name + id;
        }

    }

    private string GetUniqueSaveID() {
        return _saveID;
    }

    private void SaveDeath() {
        // Skipping the write when loaded dead keeps the OnDisable or OnDestroy that a Deactivate
        // or Destroy action triggers from saving the record again.
        if (!loadedDead) {
            PersistentSingleton<SaveManager>.instance.Set(GetUniqueSaveID(), true, temporary);
        }
    }

    private void CheckSavedDeath() {
        if (PersistentSingleton<SaveManager>.instance.Has(GetUniqueSaveID())) {
            loadedDead = true;
            AlreadySaved();
        }

    }

    /// <summary>
    /// Virtual so subclasses can change what happens to an object already saved as dead.
    /// </summary>
    public virtual void AlreadySaved() {
        switch (whatToDoWhenDestroy) {
            case WhenDestroy.Nothing:
                break;
            case WhenDestroy.Destroy_GameObject:
                Destroy(this.gameObject);
                break;
            case WhenDestroy.Deactivate_GameObject:
                gameObject.SetActive(false);
                break;
            case WhenDestroy.Use_HealthContainer_Destroy:
                link.Destroy();
                break;
            case WhenDestroy.Custom:
                customWhatToDo.DoCustom();
                break;
            default:
                break;
        }
    }

}
