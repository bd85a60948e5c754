/// <summary>
/// Every story flag the game tracks: events that happened and powerups gotten. None is the empty
/// value, which StoryManager treats as always unlocked.
/// </summary>
public enum StoryEvent
{
    None,
    Ended,
    HUD_Unlock,
    PU_Ammo,
    PU_Health,
    PU_HealthFlask,
    PU_HealthFlaskUpgrade,
    PU_ManaFlask,
    PU_ManaFlaskUpgrade,
    PU_Map,
    PU_Shield,
    PU_Stone_Creation,
    PU_Stone_Dreams,
    PU_Stone_Intention,
    PU_Stone_Remembrance
}
