using UnityEngine;

public class CheckLayerInLayerMask
{
    public static bool CheckLayerName(LayerMask layerMask, string layerName)
    {
        // Unknown names give -1, and 1 << -1 tests bit 31.
        return (layerMask.value & 1 << LayerMask.NameToLayer(layerName)) != 0;
    }
    
    public static bool CheckLayer(LayerMask layerMask, int layer)
    {
        return (layerMask.value & 1 << layer) != 0;
    }
}
