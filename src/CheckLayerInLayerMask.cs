/*
 * Tests whether a layer, given by name or by index, is one of the bits set in a LayerMask.
 */
using UnityEngine;

public class CheckLayerInLayerMask
{
    public static bool CheckLayerName(LayerMask layerMask, string layerName)
    {
        // Unknown names give -1, which no mask holds.
        int layer = LayerMask.NameToLayer(layerName);
        return layer >= 0 && CheckLayer(layerMask, layer);
    }
    
    public static bool CheckLayer(LayerMask layerMask, int layer)
    {
        // The shift binds tighter than &, so layer 3 tests the bit with value 8.
        return (layerMask.value & 1 << layer) != 0;
    }
}
