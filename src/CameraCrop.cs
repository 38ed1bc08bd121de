using UnityEngine;

/// <summary>
/// Fits the camera viewport to targetAspect with centred black bars.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraCrop : MonoBehaviour
{
    public Vector2 targetAspect = new Vector2(16.0f, 9.0f); // Example: 16:9 aspect ratio

    private Camera _camera;

    void Start()
    {
        _camera = GetComponent<Camera>();
        // Runs only at Start; a window resized later needs UpdateCrop to be called again.
        UpdateCrop();
    }

    public void UpdateCrop()
    {
        float windowAspect = (float)Screen.width / (float)Screen.height;

        // An approximate compare avoids bars from float rounding when the ratios are equal.
        if (Mathf.Approximately(windowAspect, targetAspect.x / targetAspect.y))
        {
            // Perfect match, no letterboxing or pillarboxing needed
            _camera.rect = new Rect(0f, 0f, 1f, 1f);
        }
        else if (windowAspect > targetAspect.x / targetAspect.y)
        {
            // Window is wider than the target aspect, add pillarboxing
            float scaleWidth = (targetAspect.x / targetAspect.y) / windowAspect;
            // For example, a 21:9 window, about 2.333, with a 16:9 target, about 1.778, gives
            // width 0.762 and x offset 0.119.
            float scaleHeight = 1f;
            float scaleX = (1f - scaleWidth) / 2f;
            float scaleY = 0f;
            _camera.rect = new Rect(scaleX, scaleY, scaleWidth, scaleHeight);
        }
        else
        {
            // Window is taller than the target aspect, add letterboxing
            float scaleWidth = 1f;
            // For example, a 4:3 window, about 1.333, with 16:9 gives height 0.75 and y offset
            // 0.125.
            float scaleHeight = windowAspect / (targetAspect.x / targetAspect.y);
            float scaleX = 0f;
            float scaleY = (1f - scaleHeight) / 2f;
            _camera.rect = new Rect(scaleX, scaleY, scaleWidth, scaleHeight);
        }
    }
}
