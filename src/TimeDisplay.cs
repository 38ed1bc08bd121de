using UnityEngine;
using TMPro;

public class TimeDisplay : MonoBehaviour
{
    public TextMeshProUGUI text;
    
    /// <summary>
    /// Subscribes once in Start and unsubscribes in OnDestroy, so a hidden clock is still right
    /// when shown again.
    /// </summary>
    void Start()
    {
        if (SceneInstance<GameManager>.Instance)
        {
            SceneInstance<GameManager>.Instance.dayNightManager.timeChanged.AddListener(UpdateTimeDisplay);
        }
    }

    private void OnDestroy()
    {
        if (SceneInstance<GameManager>.Instance)
        {
            SceneInstance<GameManager>.Instance.dayNightManager.timeChanged.RemoveListener(UpdateTimeDisplay);
        }
    }

    void UpdateTimeDisplay(int hour, int minute)
    {
        // Zero-pads both parts, so 7 and 5 show as "07:05".
        text.text = hour.ToString("D2") + ":" + minute.ToString("D2");
    }
}
