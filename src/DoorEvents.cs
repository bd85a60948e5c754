/*
 * Re-raises the Door's C# events as inspector UnityEvents, subscribing in OnEnable and
 * unsubscribing in OnDisable; the door is cached in Awake, which runs before OnEnable.
 */
using UnityEngine;

[RequireComponent(typeof(Door))]
public class DoorEvents : MonoBehaviour {

    private Door door;
    public UnityEngine.Events.UnityEvent onOpenDoor, onEnterDoor;

    private void Awake()
    {
        door = GetComponent<Door>();
    }

    private void OnEnable()
    {
        door.OnInteractWithDoor += OnOpenDoor;
        door.OnPlayerEnteredDoor += OnEnterDoor;
    }

    private void OnDisable()
    {
        door.OnInteractWithDoor -= OnOpenDoor;
        door.OnPlayerEnteredDoor -= OnEnterDoor;
    }

    /// <summary>
    /// The spawn argument is ignored; the UnityEvents take no parameters.
    /// </summary>
    private void OnOpenDoor(SpawnPoint spawn)
    {
        onOpenDoor.Invoke();
    }

    private void OnEnterDoor(SpawnPoint spawn)
    {
        onEnterDoor.Invoke();
    }
}
