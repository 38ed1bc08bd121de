/*
 * Hands out random skin and hair colors from inspector lists, returning white when a list is
 * empty.
 */
using UnityEngine;

public class RandomColorManager : MonoBehaviour
{
    public Color[] skinColors;
    public Color[] hairColors;

    public Color GetRandomSkinColor()
    {
        if(skinColors.Length > 0)
            return skinColors[Random.Range(0, skinColors.Length)];
        return Color.white;
    }

    public Color GetRandomHairColor()
    {
        if (hairColors.Length > 0)
            return hairColors[Random.Range(0, hairColors.Length)];
        return Color.white;
    }
}
