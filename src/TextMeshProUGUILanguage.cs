/*
 * TextMeshPro text that picks its string from stringText using the current Language's integer
 * value. While the game is playing, it applies the saved language on enable and subscribes to
 * onLanguagedChanged. It unsubscribes on disable, so disabled texts ignore language changes until
 * enabled again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventLanguage : UnityEvent<Language> { }

[System.Serializable]
public class TextMeshProUGUILanguage : TextMeshProUGUI, ICustomEditor
{
    /// <summary>
    /// The array is sized to the number of declared Language values.
    /// </summary>
    public string[] stringText = new string[System.Enum.GetValues(typeof(Language)).Length];

    protected override void OnEnable()
    {
        base.OnEnable();

        if (Application.isPlaying)
        {
            ChangeLanguage(SaveLoadDataManager.Instance.GetLanguage);
            SaveLoadDataManager.Instance.onLanguagedChanged.AddListener(ChangeLanguage);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Application.isPlaying)
        {
            SaveLoadDataManager.Instance.onLanguagedChanged.RemoveListener(ChangeLanguage);
        }
    }

    public void ChangeLanguage(Language lang)
    {
        var langValue = (int)lang;
        if(stringText != null && stringText.Length > 0)
            if (langValue > 0 && langValue < stringText.Length)
            {
                text = stringText[langValue];
            }
            else
            {
                text = stringText[0];
            }
    }
    public void UpdateCurrentLanguage()
    {
        ChangeLanguage(SaveLoadDataManager.Instance.GetLanguage);
    }
}
