/*
 * Copies the player's sprite color onto its own SpriteRenderer every frame. The source is the
 * first SpriteRenderer under the object that GameManager returns, looked up once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SameColorAsPlayer : MonoBehaviour
{
    SpriteRenderer sprite;
    SpriteRenderer player;

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        if (PersistentSingleton<GameManager>.instance)
        {
            player = PersistentSingleton<GameManager>.instance.GetPlayer().GetComponentInChildren<SpriteRenderer>();
        }
    }

    void Update()
    {
        sprite.color = player.color;
    }
}
