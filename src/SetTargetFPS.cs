/*
 * Applies the configured frame rate to Application.targetFrameRate on Awake.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour
{
    public int targetFPS = 60;

    public void Awake()
    {
        Application.targetFrameRate = targetFPS;
    }
}
