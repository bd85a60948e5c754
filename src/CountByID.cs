/*
 * Keeps a shared count of how many enabled objects carry each string id. An object adds one to its
 * id's count when it is enabled and removes one when it is disabled, and _markedAsAlive makes both
 * steps idempotent. CountThisObject attaches or reuses the component and assigns the id.
 * QuantityOfObjects reads the count and returns 0 for ids never seen.
 */
using System.Collections.Generic;
using UnityEngine;

public class CountByID : MonoBehaviour {
    static Dictionary<string, int> _limitedObjects;
    [ReadOnly]
    [SerializeField]
    private string _id;
    [ReadOnly]
    [SerializeField]
    private bool _markedAsAlive;

    private void Awake() {
        if (_limitedObjects == null) {
            _limitedObjects = new Dictionary<string, int>(5);
        }
    }

    private void OnEnable() {
        if (_id != null) {
            Sign();
        }
    }

    private void OnDisable() {
        Unsign();
    }

    public static CountByID CountThisObject(GameObject obj, string id) {
        var limitByID = obj.GetComponent<CountByID>();
        if (limitByID == null) {
            // AddComponent runs Awake and OnEnable at once while _id is still null, so a new
            // component is counted only by the ChangeID call below.
            limitByID = obj.AddComponent<CountByID>();
        }

        limitByID.ChangeID(id);

        return limitByID;
    }

    public static int QuantityOfObjects(string id) {
        if (_limitedObjects == null) {
            return 0;
        }
        if (!_limitedObjects.ContainsKey(id)) {
            return 0;
        } else {
            return _limitedObjects[id];
        }
    }

    private void Sign() {
        // Stops one object from being counted twice when OnEnable and ChangeID both sign it.
        if (_markedAsAlive) {
            return;
        }
        _markedAsAlive = true;
        if (!_limitedObjects.ContainsKey(_id)) {
            _limitedObjects.Add(_id, 0);
        }
        _limitedObjects[_id]++;
    }

    private void Unsign() {
        if (!_markedAsAlive) {
            return;
        }
        _markedAsAlive = false;
        // Clamped so a count never goes below zero.
        _limitedObjects[_id] = Mathf.Max(_limitedObjects[_id] - 1, 0);
    }

    private void ChangeID(string id) {
        if (_markedAsAlive) {
            Unsign();
        }
        _id = id;
        // An inactive object is counted by OnEnable once it is enabled.
        if (isActiveAndEnabled) {
            Sign();
        }
    }
}
