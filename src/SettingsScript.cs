/*
 * Settings panel bound to SaveLoadDataManager. Each toggle flips a stored value and shows the
 * matching On or Off object. Start calls SetSettingsDisplay to rebuild every indicator from saved
 * data, which also applies graphics quality. Sensitivity is changed through the slider or step
 * buttons, clamped to the slider range. CloseMenu plays the close animations and then writes
 * everything to storage through Save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using TMPro;

public class SettingsScript : MonoBehaviour
{
    public GameObject bgmOn;
    public GameObject bgmOff;
    public GameObject sfxOn;
    public GameObject sfxOff;

    public Slider sensSlider;
    /// <summary>
    /// Amount added or removed per button press; with 0.5, a sensitivity of 2 becomes 2.5.
    /// </summary>
    public float sensBtnChange = 0.5f;

    public GameObject potatoOn;
    public GameObject potatoOff;

    public GameObject languageID;
    public GameObject languageEN;

    public Button closeBtn;
    [Header("Graphics Quality")]
    public RenderPipelineAsset highQualityPC;
    public RenderPipelineAsset potatoQualityPC;
    public RenderPipelineAsset highQualityMobile;
    public RenderPipelineAsset potatoQualityMobile;

    [Space]
    public string youtubeURL;

    [Header("Anims")]
    public AnimationOpenClose[] anims;

    private void Start()
    {
        SetSettingsDisplay();
    }

    public void OpenMenu()
    {
        foreach (AnimationOpenClose a in anims)
        {
            a.AnimationOpen();
        }
    }

    /// <summary>
    /// Toggles only change values held by SaveLoadDataManager; they are written to storage here,
    /// when the menu closes.
    /// </summary>
    public void CloseMenu()
    {
        anims[0].AnimationClose(null, null, delegate ()
        {
            gameObject.SetActive(false);
        });

        foreach (AnimationOpenClose a in anims)
        {
            if (a != anims[0])
            {
                a.AnimationClose();
            }
        }

        //save settings
        SaveLoadDataManager.Instance.Save();
    }

    public void SetSettingsDisplay()
    {
        bgmOn.SetActive(SaveLoadDataManager.Instance.IsBGMOn);
        bgmOff.SetActive(!SaveLoadDataManager.Instance.IsBGMOn);

        sfxOn.SetActive(SaveLoadDataManager.Instance.IsSFXOn);
        sfxOff.SetActive(!SaveLoadDataManager.Instance.IsSFXOn);

        sensSlider.value = SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity;

        potatoOn.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn);
        potatoOff.SetActive(!SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn);

        //graphics quality
        SetGraphicsQuality();

        //bahasa
        languageID.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.Indonesia);
        languageEN.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.English);
    }

    #region Settings
    public void ToggleBGM()
    {
        SaveLoadDataManager.Instance.IsBGMOn = !SaveLoadDataManager.Instance.IsBGMOn;

        bgmOn.SetActive(SaveLoadDataManager.Instance.IsBGMOn);
        bgmOff.SetActive(!SaveLoadDataManager.Instance.IsBGMOn);
    }

    public void ToggleSFX()
    {
        SaveLoadDataManager.Instance.IsSFXOn = !SaveLoadDataManager.Instance.IsSFXOn;

        sfxOn.SetActive(SaveLoadDataManager.Instance.IsSFXOn);
        sfxOff.SetActive(!SaveLoadDataManager.Instance.IsSFXOn);
    }

    public void ToggleLanguage()
    {
        // Any language other than English switches to English, and English switches to Indonesia.
        SaveLoadDataManager.Instance.SetLanguage(SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.English ? Language.Indonesia : Language.English);

        languageID.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.Indonesia);
        languageEN.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.English);
    }   

    public void SetSens(float value)
    {
        // With no GameManager instance in the scene, only the stored value changes and no camera
        // is updated.
        SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity = value;

        //apply ke camera nanti
        if(SceneInstance<GameManager>.Instance != null)
            SceneInstance<GameManager>.Instance.playerFirstPersonController.SetRotationSpeedBasedOnSave();
    }

    public void ChangeSens(bool isAdd)
    {
        if (isAdd)
            SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity += sensBtnChange;
        else
            SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity -= sensBtnChange;

        // The value is clamped to the slider's range: with max 10, 9.8 plus 0.5 gives 10.3, which
        // is stored as 10.
        if (SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity > sensSlider.maxValue)
            SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity = sensSlider.maxValue;
        else if (SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity < sensSlider.minValue)
            SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity = sensSlider.minValue;

        // Setting Slider.value also raises the slider's onValueChanged event when the value
        // changes.
        sensSlider.value = SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity;
    }

    public void TogglePotato()
    {
        SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn = !SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn;

        potatoOn.SetActive(SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn);
        potatoOff.SetActive(!SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn);

        SetGraphicsQuality();
    }

    public void SetGraphicsQuality()
    {
        // The quality level is set before the pipeline, because QualitySettings.renderPipeline
        // applies to the quality level that is active at that moment.
        if (SaveLoadDataManager.Instance.PlayerSaveData.IsPotatoOn)
        {
            QualitySettings.SetQualityLevel(0);
            QualitySettings.renderPipeline = potatoQualityPC;

        }
        else
        {
            // Index 2 refers to the third entry in the project's quality level list, just as 0
            // refers to the first.
            QualitySettings.SetQualityLevel(2);
            QualitySettings.renderPipeline = highQualityPC;
        }
    }
    #endregion

    public void YoutubeButton()
    {
        Application.OpenURL(youtubeURL);
    }
}
