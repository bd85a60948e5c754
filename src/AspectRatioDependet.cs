using UnityEngine;

/// <summary>
/// When enabled, this UI item deactivates itself depending on screen properties.
/// Eg. "Let's disappear only in tall screens." or "Disappear only in wide screens."
/// </summary>
public class AspectRatioDependet : MonoBehaviour {

    [InspectorHelp ("Aspect ratio is width/height, it will be 2 in a 2:1 screen. The ratio is considered IN range if it BETWEEN or EQUAL the range min and max values.", InspectorHelpAttribute.MessageType.Info)]
    public bool deactivateIfInRange;

    public float minRange;
    public float maxRange = 2f;
    [ReadOnly, SerializeField] private float _aspectRatio;

    private void OnEnable () {
        Check ();
    }

    private void Check () {
        _aspectRatio = Camera.main.aspect;
        // Inclusive on both ends: a 16:9 screen gives about 1.78, which is inside [0, 2].
        if (minRange <= _aspectRatio && _aspectRatio <= maxRange) {
            // Deactivating from OnEnable means Check runs again only when something reactivates
            // the object.
            gameObject.SetActive (!deactivateIfInRange);
        } else {
            gameObject.SetActive (deactivateIfInRange);
        }
    }

    private void OnValidate () {
        if (minRange < 0) minRange = 0;
        if (maxRange < minRange) maxRange = minRange;
        // The editor preview uses the monitor resolution, while at runtime Check reads
        // Camera.main.aspect, which can differ.
        _aspectRatio = Screen.currentResolution.width / ((float) Screen.currentResolution.height);
    }
}
