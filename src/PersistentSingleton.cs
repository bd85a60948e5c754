/*
 * Two generic base classes give a MonoBehaviour type one static instance. PersistentSingleton
 * finds the instance lazily with FindObjectOfType or claims it in Awake, and marks it to survive
 * scene loads. Singleton only caches the first instance it finds and does not persist it.
 */
using UnityEngine;

public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    /// <summary>
    /// Returns the instance of this singleton.
    /// </summary>
    public static T instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as missing, so the
            // scene is searched again.
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unlike instance, this reports only the cached value and never searches the scene.
    /// </summary>
    public static bool HasInstance()
    {
        return _instance != null;
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = GetComponent<T>();
            if (_instance != null)
            {
                DontDestroyOnLoad(_instance.gameObject);
            }
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
}

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;
    protected static void AssignInstance(T inst)
    {
        _instance = inst;
    }

    /// <summary>
    /// Returns the instance of this singleton.
    /// </summary>
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                AssignInstance((T)FindObjectOfType(typeof(T)));
            }

            return _instance;
        }
    }

}
