/*
 * Field attribute that carries a scene name in a public string.
 */
using UnityEngine;

public class SceneInfoAttribute : PropertyAttribute
{
    public string sceneName;
}
