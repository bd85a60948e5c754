/// <summary>
/// Told when its object has just been spawned (placed at a spawn point or cloned in a trail).
/// </summary>
public interface ISpawneable
{
    void OnJustSpawned();
}
