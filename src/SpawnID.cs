/// <summary>
/// Names a spawn point inside a room: the camp, or one of the room's doors. None means no spawn
/// point was chosen.
/// </summary>
public enum SpawnID
{
    None,
    Camp,
    Door1,
    Door2
}
