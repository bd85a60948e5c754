using UnityEngine;

//Just make the object it is in persistent
public class PersistentObject : MonoBehaviour 
{
    /// <summary>
    /// Marks the object to survive scene loads from Start on.
    /// </summary>
    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
