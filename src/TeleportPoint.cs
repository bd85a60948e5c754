/*
 * Base for spawn points that, when SubscribeTeleportPoint is called, register the current scene as
 * a teleport destination. Only a newly saved point shows the translated discovery text (falling
 * back to "Camp discovered") and plays the sound. With isTeleportPoint off, or with no
 * TeleportPointManager, nothing happens.
 */
using UnityEngine;

public abstract class TeleportPoint : SpawnPoint
{
    [Header("Teleport point")]
    [TranslationID]
    public string checkpointDiscoveredID;

    public SoundEffect sfx_onSubscribe;

    public bool isTeleportPoint = true;

    public void SubscribeTeleportPoint()
    {
        if (!isTeleportPoint)
        {
            return;
        }

        if (PersistentSingleton<TeleportPointManager>.instance != null && PersistentSingleton<TeleportPointManager>.instance.SaveNewTeleportPoint(Id))
        {
            FeedbackSubscribed();
        }
    }

    void FeedbackSubscribed()
    {
        PersistentSingleton<HUDManager>.instance.ShowSmallText(Translate.Get(checkpointDiscoveredID, "Camp discovered"));
        sfx_onSubscribe.PlaySound(transform);
    }

    string Id
    {
        get
        {
            return PersistentSingleton<GameManager>.instance.GetCurrentScene();
        }
    }
}
