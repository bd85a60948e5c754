/*
 * On Start, keeps its object active with probability numerator/denominator and deactivates it
 * otherwise. For example, 1 and 4 give 25%.
 */
using UnityEngine;

public class RandomChanceToBeActive : MonoBehaviour
{
    public float numerator = 1;
    public float denominator = 1;

    void Start()
    {
        SetActive(Random.Range(0f, 1f) < numerator / denominator);
    }

    void SetActive(bool activated)
    {
        gameObject.SetActive(activated);
    }
}
