/*
 * Pause menu panel. OpenMenu plays every open animation and refreshes the money label. CloseMenu
 * closes them, closes the settings menu if it is active, and deactivates this object only when the
 * first animation finishes closing. Resume, OpenSettings and GoToMainMenu forward to GameManager,
 * and GoToMainMenu saves before the faded scene change.
 */
using UnityEngine;
using TMPro;
using System.Globalization;
public class PauseMenuScript : MonoBehaviour
{
    public TextMeshProUGUI moneyText;

    public AnimationOpenClose[] anims;

    public TextMeshProUGUI versionText;

    private void Start()
    {
        versionText.text = "v" + Application.version;
    }

    public void OpenMenu()
    {
        foreach(AnimationOpenClose a in anims)
        {
            a.AnimationOpen();
        }

        SetMoney();
    }

    public void CloseMenu()
    {
        // Only anims[0] carries the completion callback, so the panel stays active until that
        // animation ends; anims must hold at least one entry.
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

        //kalo ada settings harus di close settingsnya
        if(SceneInstance<GameManager>.Instance.settingsMenu.gameObject.activeSelf)
        {
            SceneInstance<GameManager>.Instance.settingsMenu.CloseMenu();
        }
    }

    public void SetMoney()
    {
        //Kode biar jadi koma-koma uang
        CultureInfo ci = new CultureInfo("id-ID", false);
        NumberFormatInfo nfi = ci.NumberFormat;

        moneyText.text = "Lp" + SceneInstance<GameManager>.Instance.Money.ToString("n0", nfi);

    }

    public void Resume()
    {
        SceneInstance<GameManager>.Instance.PauseGame(false);
    }      

    public void OpenSettings()
    {
        SceneInstance<GameManager>.Instance.settingsMenu.gameObject.SetActive(true);
        SceneInstance<GameManager>.Instance.settingsMenu.OpenMenu();
    }

    public void GoToMainMenu()
    {
        // Saving happens before the fade starts, so data is written before the scene change.
        SceneInstance<GameManager>.Instance.SaveAll();

        SceneChanger sc = GetComponent<SceneChanger>();

        Singleton<UIUtilityManager>.Instance.FadeTransition(delegate ()
        {
            sc.ChangeScene("");
        });
    }
}
