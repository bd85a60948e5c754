using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// A position that the save (binary) and JSON serializers can both write.
    /// </summary>
    [System.Serializable]
    public class SerializableVector3
    {
        public float x;
        public float y;
        public float z;

        public static SerializableVector3 FromVector3(Vector3 vector)
        {
            return new SerializableVector3()
            {
                x = vector.x,
                y = vector.y,
                z = vector.z
            };
        }
    }
}
