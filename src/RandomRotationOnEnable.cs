/*
 * Each enable gives the object a random Z rotation from 0 to 360 degrees, clearing X and Y tilt.
 */
using UnityEngine;

public class RandomRotationOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        SetRandomRotation();
    }

    public void SetRandomRotation()
    {
        transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360));
    }
}
