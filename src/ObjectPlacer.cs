/*
 * Moves an object to one of the places, chosen uniformly at random, or to a generated fallback
 * when none are set. Objects with a Platformer are stopped and teleported through it; others get
 * position and rotation written directly.
 */
using UnityEngine;

public class ObjectPlacer : MonoBehaviour
{
    [Tooltip("If using for jumpers, preferably set positions for jumpTarget, so it is a place he can go latter." +
             "This is not mandatory and doesn't affect when we're talking about free targetable platforms")]
    public Transform[] places;

    private Transform _freePlace;
    
    void Start()
    {
        
        if (places.Length <= 0 && _freePlace == null)
        {
            // The fallback is created at the world origin, and assigning parent keeps that world
            // position.
            GameObject gen = new GameObject("Generated Free Target");
            _freePlace = gen.transform;
            _freePlace.parent = this.transform;
        }
    }
    
    public void PlaceObject(Transform obj)
    {
        Transform place = GetPlace();
        Platformer p = obj.GetComponent<Platformer>();
        if (p != null)
        {
            p.StopMoving();
            p.Teleport(place.position, place.rotation);
        }
        else
        {
            obj.position = place.position;
            obj.rotation = place.rotation;
        }
    }

    public Transform GetPlace()
    {
        if (places.Length > 0)
        {
            return places[Random.Range(0, places.Length)];
        }
        return _freePlace;
    }
}
