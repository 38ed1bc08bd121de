/*
 * Cancels the LeanTween tweens on this GameObject when the GameObject is destroyed.
 */
using UnityEngine;

public class CancelLeantweenOnDestory : MonoBehaviour
{
    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
