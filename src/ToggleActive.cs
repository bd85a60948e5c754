/*
 * Flips the enabled state of listed behaviours and the active state of listed objects, after
 * optionally switching them all off in Awake or Start. Each ToggleEverything inverts every
 * non-null entry on its own, so mixed states stay mixed, then spawns the optional prefabs and
 * applies the afterwards action. A private state flag, starting at startsOn, changes with each
 * flip and is read by ToggleValue.
 */
using UnityEngine;

public class ToggleActive : MonoBehaviour
{
    [Header("Objects")]
    public Behaviour[] behavioursToToggle;
    public GameObject[] objectsToToggle;
    
    [Header("Deactivate objects/behaviours?")]
    public bool OnAwake;
    public bool OnStart;

    [Header("If needs to use booleans")]
    private bool state;
    public bool startsOn;

    public enum AfterwardsStyle {
        NOTHING,
        DEACTIVATE_OBJECT,
        DEACTIVATE_SCRIPT,
        DELETE_SCRIPT,
        DELETE_OBJECT,
    }
    [Space(10)]
    public InstantiatePrefabsHelper instantiateOnToggle;
    public AfterwardsStyle afterTrigger;

    protected virtual void Awake()
    {
        state = startsOn;
        
        // Null entries are skipped here and in every other loop.
        if (OnAwake)
        {
            for (int i = 0, max = behavioursToToggle.Length; i < max; i++)
            {
                if (behavioursToToggle[i] == null) continue;

                behavioursToToggle[i].enabled = false;
            }

            for (int i = 0, max = objectsToToggle.Length; i < max; i++)
            {
                if (objectsToToggle[i] == null) continue;

                objectsToToggle[i].SetActive(false);
            }
        }
    }

    public void Start()
    {
        if (OnStart)
        {
            for (int i = 0, max = behavioursToToggle.Length; i < max; i++)
            {
                if (behavioursToToggle[i] == null) continue;

                behavioursToToggle[i].enabled = false;
            }

            for (int i = 0, max = objectsToToggle.Length; i < max; i++)
            {
                if (objectsToToggle[i] == null) continue;

                objectsToToggle[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The argument is not read: it flips only when state differs from startsOn, returning
    /// everything to the starting state; with startsOn true, one ToggleEverything sets state false
    /// and the next ToggleValue flips back.
    /// </summary>
    public void ToggleValue(bool value)
    {
        if (startsOn != state)
        {
            ToggleEverything();
        }
    }

    public void ToggleEverything()
    {
        state = !state;
        
        for (int i = 0, max = behavioursToToggle.Length; i < max; i++)
        {
            if (behavioursToToggle[i] == null) continue;
            
            Toggle(behavioursToToggle[i]);
        }

        for (int i = 0, max = objectsToToggle.Length; i < max; i++)
        {
            if (objectsToToggle[i] == null) continue;

            Toggle(objectsToToggle[i]);
        }
        
        if (instantiateOnToggle != null)
        {
            instantiateOnToggle.Instantiate(transform);
        }
        
        Afterwards();
    }

    /// <summary>
    /// Runs after each flip; the delete styles use Destroy, which takes effect at the end of the
    /// frame.
    /// </summary>
    void Afterwards() {
        switch(afterTrigger) {
            case AfterwardsStyle.NOTHING: break;
            case AfterwardsStyle.DEACTIVATE_SCRIPT: this.enabled = false; break;
            case AfterwardsStyle.DEACTIVATE_OBJECT: gameObject.SetActive(false); break;

            case AfterwardsStyle.DELETE_SCRIPT: Destroy(this); break;
            case AfterwardsStyle.DELETE_OBJECT: Destroy(gameObject); break;
        }
    }

    /// <summary>
    /// Sets the opposite of activeSelf, the object's own flag regardless of its parents.
    /// </summary>
    void Toggle(GameObject obj) {
        if (!obj.activeSelf)
            obj.SetActive(true);
        else
            obj.SetActive(false);
    }

    void Toggle(Behaviour obj) {
        if (!obj.enabled)
            obj.enabled = true;
        else
            obj.enabled = false;
    }
}
