/*
 * Builds int layer masks with one bit per layer index, and tests whether a LayerMask includes a
 * layer.
 */
using UnityEngine;

public class LayerMaskHelper {

    public static int OnlyIncluding(params int[] layers) {
        return MakeMask(layers);
    }

    public static int EverythingBut(params int[] layers) {

        return ~MakeMask(layers);
    }

    public static bool ContainsLayer(LayerMask layerMask, int layer) {
        return (layerMask.value & (1 << layer)) != 0;
    }

    private static int MakeMask(params int[] layers) {

        int mask = 0;

        foreach(int layer in layers) {
            // Layers 3 and 5 give 8 | 32 = 40; EverythingBut inverts every bit of that.
            mask |= 1 << layer;
        }

        return mask;
    }


}
