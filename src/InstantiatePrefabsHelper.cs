/*
 * Spawns every prefab in prefabsToInstantiate at an origin transform. Instantiate uses
 * alternateOrigin when it is set, DecideRotationAndPosition writes positionToUse and rotationToUse
 * from the origin and rotationMode, and InstantateAll creates each prefab through the pool manager
 * or GameObject.Instantiate. Whether each prefab is poolable is worked out on the first spawn and
 * then reused, and an optional Limit skips prefabs whose id count in CountByID has reached
 * maximumAmount.
 */
using UnityEngine;

/**
 * Um helper que explicita o que faz um array de prefabs aparecer numa layer ou em outro sítio
 */
[System.Serializable]
public class InstantiatePrefabsHelper {

    /**
     * Descobre ate onde ir pelo raycast
     */
    public Transform raycastOrigin;

    /**
     * O que o raycast ignora
     */
    public LayerMask raycastLayers;

    /**
     * O que colocar no mundo?
     */
    public GameObject[] prefabsToInstantiate;

    /**
     * Se na hora de instanciar for pego o lossyScale do transform que pediu para instanciar,
     * por enquanto só funciona na construção
     */
    public bool useLossyScale;

    public enum InstatiationRotationMode {
        IDENTITY, TRANSFORM, CAMERA, RANDOM, TRANSFORM_DOWN, RAYCAST_NORMAL
    }

    public InstatiationRotationMode rotationMode;

    public Transform alternateOrigin;

    /// <summary>
    /// The first InstantateAll call fills these: isVfx records, per prefab index, whether the pool
    /// manager reports that prefab reusable, and it is not recomputed later.
    /// </summary>
    private bool checkedIfVFX;
    private bool[] isVfx;

    private Vector3 positionToUse;
    private Quaternion rotationToUse;

    public Limit ifLimited;

    [System.Serializable]
    public class Limit {

        public bool limited;

        public int maximumAmount;

        public bool usePrefabNameAsId;

        public string customId = string.Empty;
    }

    /// <summary>
    /// Limiting applies only when a Limit exists, is switched on and has a positive maximumAmount,
    /// so a zero or negative maximum means no limit.
    /// </summary>
    private bool IsLimited {
        get {
            return ifLimited != null && ifLimited.limited && ifLimited.maximumAmount > 0;
        }
    }

    /// <summary>
    /// With usePrefabNameAsId each prefab is checked and counted under its own name; otherwise
    /// every prefab uses the same customId.
    /// </summary>
    private string GetLimitId(GameObject prefab) {
        if (ifLimited.usePrefabNameAsId) {
            return prefab.name;
        } else {
            return ifLimited.customId;
        }
    }

    /// <summary>
    /// Allows a spawn while the count for id is strictly below maximumAmount, e.g. 2 of 3 passes
    /// and 3 of 3 is refused.
    /// </summary>
    private bool CanInstantiate(string id) {
        Debug.LogFormat ("Instantiating with {0}. Amount is {1}/{2}. Can instantiate? {3}", id, CountByID.QuantityOfObjects(id), ifLimited.maximumAmount, CountByID.QuantityOfObjects(id) < ifLimited.maximumAmount);
        return (CountByID.QuantityOfObjects (id) < ifLimited.maximumAmount);
    }

    private void CountToLimit(GameObject instance, string id) {
        CountByID.CountThisObject (instance, id);
    }

    public void Instantiate(Transform transform) {
        if (alternateOrigin != null) {
            transform = alternateOrigin;
        }
        DecideRotationAndPosition (transform);
        InstantateAll (positionToUse, rotationToUse, transform);
    }

    /// <summary>
    /// Spawns at specificPosition, but the rotation still comes from the origin, including a
    /// raycast normal, and any raycast hit point is dropped.
    /// </summary>
    public void Instantiate(Vector3 specificPosition, Transform transform) {
        if (alternateOrigin != null) {
            transform = alternateOrigin;
        }
        DecideRotationAndPosition (transform);
        InstantateAll (specificPosition, rotationToUse, transform);
    }

    private void InstantateAll(Vector3 position, Quaternion rotation, Transform where) {

        if (!checkedIfVFX) {
            isVfx = new bool[prefabsToInstantiate.Length];
        }

        bool limited = IsLimited;
        string limitId = string.Empty;

        for (int i = 0, c = prefabsToInstantiate.Length; i < c; i++) {

            if (!checkedIfVFX) {
                isVfx [i] = ObjectPoolingManager.IsReusable(prefabsToInstantiate [i]);
            }

            // A refused prefab is skipped and the rest of the array still spawns.
            if (limited) {
                limitId = GetLimitId (prefabsToInstantiate [i]);
                if (!CanInstantiate (limitId)) {
                    continue;
                }
            }

            Transform newObj;
            if (isVfx [i]) {
                newObj = PersistentSingleton<ObjectPoolingManager>.instance.GetFromPool (prefabsToInstantiate [i], position, rotation, where, false).transform;
            } else {
                newObj = GameObject.Instantiate (prefabsToInstantiate [i], position, rotation).transform;
            }

            if (limited) {
                CountToLimit (newObj.gameObject, limitId);
            }

            // Copies the origin's world scale into the new object's local scale, e.g. an origin at
            // world scale 2 gives localScale 2.
            if (useLossyScale) {
                newObj.localScale = where.lossyScale;
            }
        }

        checkedIfVFX = true;
    }

    private void DecideRotationAndPosition(Transform transform) {

        positionToUse = transform.position;

        rotationToUse = transform.rotation;

        switch (rotationMode) {
            case InstatiationRotationMode.IDENTITY:
                rotationToUse = Quaternion.identity;
                break;
            case InstatiationRotationMode.RANDOM:
                rotationToUse = Quaternion.Euler (0f, 0f, Random.Range(0f, 360f));
                break;
            case InstatiationRotationMode.TRANSFORM:
                rotationToUse = transform.rotation;
                break;
            case InstatiationRotationMode.CAMERA:
                rotationToUse = Camera.main.transform.rotation;
                break;
            case InstatiationRotationMode.TRANSFORM_DOWN:
                rotationToUse = Quaternion.Euler (0f, 0f, 180f) * transform.rotation;
                break;
            case InstatiationRotationMode.RAYCAST_NORMAL:
                Transform rTransform = raycastOrigin;
                if (rTransform == null) {
                    rTransform = transform;
                }
                Debug.DrawRay (rTransform.position, rTransform.up * 10f, Color.green, 5f);
                // Casts 10 units along the origin's up direction against raycastLayers, with
                // five-second debug rays.
                RaycastHit2D ray = Physics2D.Raycast( (Vector2) rTransform.position, rTransform.up, 10f, raycastLayers.value);
                // A miss, or a hit at distance zero when the cast starts inside a collider, keeps
                // the origin's position and rotation.
                if (ray.distance > 0f) {
                Debug.DrawRay (ray.point, ray.normal, Color.red, 5f);
                    // Turns the object's up axis to the surface normal and places it at the hit
                    // point, keeping the origin's Z because the 2D hit has none.
                    rotationToUse = Quaternion.FromToRotation (Vector3.up, ray.normal);
                    positionToUse = ray.point;
                    positionToUse.z = transform.position.z;
                }
                break;
        }
    }

}
