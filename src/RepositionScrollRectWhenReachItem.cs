/*
 * Holds a ScrollRect field, and its Start and Update have no body.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepositionScrollRectWhenReachItem : MonoBehaviour
{

    ScrollRect scrollRect;

    void Start()
    {

    }

    void Update()
    {

    }
}
