/*
 * Sets the color or the alpha of the Image on the same GameObject, fetching that Image once and
 * caching it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageChangeColor : MonoBehaviour
{
    private Image _image;

    public Image Image
    {
        get
        {
            if (!_image)
            {
                _image = GetComponent<Image>();
            }

            return _image;
        }
    }

    public void SetColor(string _hexacode)
    {
        Color newColor;
        // The hex is given without '#', such as "FF8800" or "FF880080"; text that does not parse
        // leaves the color unchanged.
        if (ColorUtility.TryParseHtmlString("#" + _hexacode, out newColor))
        {
            Image.color = newColor;
        }
    }

    public void SetAlpha(float val)
    {
        val = Mathf.Clamp01(val);
        // Color is a struct, so it is copied, edited and written back; SetAlpha(1.5f) ends with
        // alpha 1.
        var color = Image.color;
        color.a = val;
        Image.color = color;
    }
}
