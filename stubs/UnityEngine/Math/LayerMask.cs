// Stand-in for UnityEngine.LayerMask (32-bit layer mask value type).
namespace UnityEngine
{
    /// <summary>
    /// Holds only the int; Unity's LayerMask also has GetMask, NameToLayer and LayerToName, which
    /// this stub lacks.
    /// </summary>
    public struct LayerMask
    {
        int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask._mask = intVal;
            return mask;
        }
    }
}
