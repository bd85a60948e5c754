using UnityEngine;

/// <summary>
/// A set of camera options: the view size, what the camera follows instead of the player, the
/// camera's orientation and an area the view must stay inside.
/// </summary>
public class CameraChanger : MonoBehaviour
{
    [System.Serializable]
    public class CameraParameters
    {
        /// <summary>
        /// Area the view is kept inside, in the frame of positionAndOrientation.
        /// </summary>
        public CameraRestriction cameraRestriction = new CameraRestriction();
        /// <summary>
        /// Orthographic size (half the view height); zero or less keeps the camera's base size.
        /// </summary>
        public float orthogonalSize;
        /// <summary>
        /// Followed instead of the player when set.
        /// </summary>
        public Transform notPlayerFollowee;
        /// <summary>
        /// Gives the camera's rotation and the frame of the restriction area.
        /// </summary>
        public Transform positionAndOrientation;

        public CameraParameters Copy()
        {
            CameraParameters copy = (CameraParameters)MemberwiseClone();
            copy.cameraRestriction = cameraRestriction != null ? cameraRestriction.Copy() : new CameraRestriction();
            return copy;
        }
    }

    /// <summary>
    /// A rectangle (centre and size, in the frame of a transform) that the camera's whole view is
    /// kept inside, per axis.
    /// </summary>
    [System.Serializable]
    public class CameraRestriction
    {
        public bool restrictHorizontal;
        public bool restrictVertical;
        public Vector2 center;
        public Vector2 size;

        public CameraRestriction Copy()
        {
            return (CameraRestriction)MemberwiseClone();
        }

        /// <summary>
        /// Returns the world offset that moves a camera at cameraPosition (view of half height
        /// orthographicSize and the given aspect) inside the area, the area's frame being at
        /// areaPosition with areaRotation. Zero when the view is already inside. On an axis where the
        /// view is larger than the area, the view is centred on the area.
        /// </summary>
        public Vector2 CorrectToRestriction(Vector3 cameraPosition, Vector3 areaPosition, Quaternion areaRotation, float aspect, float orthographicSize)
        {
            Vector3 local = Quaternion.Inverse(areaRotation) * (cameraPosition - areaPosition);
            Vector3 correction = Vector3.zero;
            if (restrictHorizontal)
            {
                correction.x = AxisCorrection(local.x, center.x, size.x * 0.5f, orthographicSize * aspect);
            }
            if (restrictVertical)
            {
                correction.y = AxisCorrection(local.y, center.y, size.y * 0.5f, orthographicSize);
            }
            return areaRotation * correction;
        }

        private static float AxisCorrection(float position, float areaCenter, float areaHalf, float viewHalf)
        {
            if (viewHalf >= areaHalf)
            {
                return areaCenter - position;
            }
            float min = areaCenter - areaHalf + viewHalf;
            float max = areaCenter + areaHalf - viewHalf;
            return Mathf.Clamp(position, min, max) - position;
        }
    }

    public CameraParameters cameraParameters = new CameraParameters();

    /// <summary>
    /// A copy of the options whose positionAndOrientation is always set (this object when the
    /// field is empty), so the camera knows the frame to use.
    /// </summary>
    public CameraParameters GetCameraParameters()
    {
        CameraParameters parameters = cameraParameters.Copy();
        parameters.positionAndOrientation = GetCameraPositionAndOrientation();
        return parameters;
    }

    public Transform GetCameraPositionAndOrientation()
    {
        if (cameraParameters.positionAndOrientation != null)
        {
            return cameraParameters.positionAndOrientation;
        }
        return transform;
    }
}
