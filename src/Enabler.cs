using UnityEngine;

/// <summary>
/// A list of objects and behaviours switched together: SetEnabled(true) activates the objects
/// and enables the behaviours, SetEnabled(false) deactivates and disables them. Enabled is the
/// last state set.
/// </summary>
[System.Serializable]
public class Enabler
{
    public GameObject[] objects = new GameObject[0];
    public Behaviour[] behaviours = new Behaviour[0];

    private bool _enabled;

    public bool Enabled { get { return _enabled; } }

    public void SetEnabled(bool value)
    {
        _enabled = value;
        if (objects != null)
        {
            foreach (GameObject o in objects)
            {
                if (o != null)
                    o.SetActive(value);
            }
        }
        if (behaviours != null)
        {
            foreach (Behaviour b in behaviours)
            {
                if (b != null)
                    b.enabled = value;
            }
        }
    }

    /// <summary>
    /// Same as SetEnabled.
    /// </summary>
    public void SetActive(bool value)
    {
        SetEnabled(value);
    }
}
