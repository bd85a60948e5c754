/*
 * On Start, picks one sprite uniformly from the list for the attached SpriteRenderer. An empty
 * list leaves the current sprite in place.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSpriteOnStart : MonoBehaviour
{
    public Sprite[] possibleSprites;

    void Start()
    {
        if(possibleSprites.Length > 0)
            GetComponent<SpriteRenderer>().sprite = possibleSprites[Random.Range(0, possibleSprites.Length)];
    }
}
