/*
 * Shows this object only while the player's health is permanently invincible. Start subscribes to
 * the flag's change event and applies the current value at once, or deactivates the object if no
 * GameManager exists. Unsubscribing in OnDestroy instead of OnDisable keeps the object listening
 * while hidden, so it can reappear.
 */
using UnityEngine;

public class HealthInvincibleForeverFeedback : MonoBehaviour
{
    private PlayerController _player;

    void Start()
    {
        if (PersistentSingleton<GameManager>.instance == null)
        {
            gameObject.SetActive(false);
            return;
        }

        _player = PersistentSingleton<GameManager>.instance.GetPlayer();
        
        _player.Health.OnInvincibleForeverChange += OnInvincibleForeverChange;
        OnInvincibleForeverChange(PersistentSingleton<GameManager>.instance.GetPlayer().Health.IsInvincibleForever());
    }
    
    void OnDestroy()
    {
        if(PersistentSingleton<GameManager>.instance == null || _player == null)
            return;

        _player.Health.OnInvincibleForeverChange -= OnInvincibleForeverChange;
    }

    private void OnInvincibleForeverChange(bool val)
    {
        gameObject.SetActive(val);
    }
}
