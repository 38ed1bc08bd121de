using TMPro;
using UnityEngine;

public class MainMenuScript : MonoBehaviour
{
    public SettingsScript settings;
    [SerializeField] private AnimationOpenClose[] _confirmationPanel;
    [Space]
    public float tweenDur;
    [Space]
    public TextMeshProUGUI versionText;
    [Header("PC Only Stuff")]
    [SerializeField] GameObject ExitButton;
    public GameObject tempHint;
    public GameObject hapusData;
    
    private void Start() 
    {
        Time.timeScale = 1.0f;
        AudioManager.Instance.PlayAudio("bgm");
        settings.gameObject.SetActive(false);
        settings.SetSettingsDisplay(); 
        settings.closeBtn.onClick.AddListener(CloseSettings);
        
        versionText.text = "v" + Application.version;
        
        #if !(UNITY_IOS || PLATFORM_ANDROID) || UNITY_EDITOR
            tempHint.SetActive(true);
            ExitButton.SetActive(true);
            hapusData.SetActive(true);
        #else
            tempHint.SetActive(false);
            ExitButton.SetActive(false);
            hapusData.SetActive(false);
        #endif
    }

    public void PlayGame() {
        SceneChanger sceneChanger = GetComponent<SceneChanger>();
        
        UIUtilityManager.Instance.FadeTransition(
            ()=> {sceneChanger.ChangeScene("");}, 
            null,-1f,-1f 
            ,LeanTweenType.easeInSine
            ,LeanTweenType.easeOutSine);
    }

    public void OpenSettings()
    {
        settings.gameObject.SetActive(true);
        settings.OpenMenu();
    }
    public void CloseSettings()
    {
        settings.CloseMenu();
    }
    public void OpenMenu()
    {
        foreach (AnimationOpenClose c in _confirmationPanel)
        {
            c.AnimationOpen();
        }
    }
    public void CloseMenu()
    {
        _confirmationPanel[0].AnimationClose(null,null,()=> _confirmationPanel[0].gameObject.SetActive(false));
        foreach (AnimationOpenClose c in _confirmationPanel)
        {
            if(c == _confirmationPanel[0])
                continue;
            c.AnimationClose();
        }
    }
    public void ConfirmDeleteData()
    {
        SaveSystem.Delete("WarnetKW");
        SaveLoadDataManager.Instance.DeleteCurrentData();
    }
    public void QuitGame() 
    {     
        Application.Quit();
    }
}
