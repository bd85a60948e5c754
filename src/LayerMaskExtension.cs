/*
 * Tests a layer index's bit in a LayerMask, e.g. layer 3 checks bit 8.
 */
using UnityEngine;

public static class LayerMaskExtension {
    public static bool Contains(this LayerMask mask, int layer) {
        return (mask.value & (1 << layer)) == (1 << layer);
    }
}
