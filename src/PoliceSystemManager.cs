/*
 * Runs the police and jail loop around the player's money. AddMainCount rolls for an arrest once
 * money reaches a category threshold. Ketangkep plays the arrest and hands the player to
 * PoliceNPCScript, whose arrival calls MasukPenjara. In jail the prisoners' offers lead to Bebas,
 * which charges GetTotalPrisonerCost and releases the player. IsPoliceCaught and IsInJail in the
 * save data mark where this chain stands, and Start resumes from them.
 */
using UnityEngine;

public class PoliceSystemManager : MonoBehaviour
{
    /// <summary>
    /// Rolls happen only once currMainCount reaches this value. Only an arrest resets the counter,
    /// so after the first roll every further call rolls again.
    /// </summary>
    public int triggerTiapMainBrapaKali = 2;
    int currMainCount;

    [Header("Category 1")]
    public int minMoneyToTriggerCat1 = 100000000;
    public float startingChanceKetangkepCat1 = 30;
    /// <summary>
    /// Both chances rise together on each failed roll, whichever category rolled, and both return
    /// to their starting values on an arrest.
    /// </summary>
    float chanceKetangkepCat1;
    public float payPolicePercentCat1 = 5;

    [Header("Category 2")]
    public int minMoneyToTriggerCat2 = 1000000000;
    public float startingChanceKetangkepCat2 = 30;
    float chanceKetangkepCat2;
    public float payPolicePercentCat2 = 30;

    [Header("Ketangkep")]
    public float chancePercentAdditionEveryFail = 5;
    public GameObject ketangkepPopUp;
    public float ketangkepPopUpDur;
    public PoliceNPCScript police;
    public Transform playerKetangkepPos;
    public Transform policeStartPos, policeEndPos;

    [Header("Jail")]
    public float payPrisonerCost = 5000000;
    public float payPrisonerAdditionalPercent = 5;
    public OnTriggerNPCPrisoner[] prisoner;
    public Transform playerJailPos;
    public Transform playerFreePos;

    [Header("Toilet")]
    public GameObject _toiletPrefab;
    public Transform _spawnPos;

    [Header("Easter egg mukul polisi")]
    public int policeHitCountToPrison = 3;
    int _policeHitCount;
    public int PoliceHitCount
    {
        get => _policeHitCount;
        set
        {
            _policeHitCount = value;

            // Equality, not greater-or-equal, sends the player to jail; MasukPenjara sets the
            // count back to 0.
            if (_policeHitCount == policeHitCountToPrison)
            {
                MasukPenjara();
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        ketangkepPopUp.SetActive(false);
        police.gameObject.SetActive(false);
        chanceKetangkepCat1 = startingChanceKetangkepCat1;
        chanceKetangkepCat2 = startingChanceKetangkepCat2;

        // IsPoliceCaught wins: an arrest under way at save time is replayed from its start;
        // otherwise a jailed player is put back in jail.
        if (SaveLoadDataManager.Instance.PlayerSaveData.IsPoliceCaught)
        {
            Ketangkep();
        }
        else if (SaveLoadDataManager.Instance.PlayerSaveData.IsInJail)
        {
            MasukPenjara();
        }
    }

    public int CheckCategory()
    {
        // Category 1 covers money from the cat1 minimum up to below the cat2 minimum, category 2
        // the cat2 minimum and above, and 0 anything lower. With the defaults, 500,000,000 is
        // category 1 and 2,000,000,000 is category 2.
        if (SceneInstance<GameManager>.Instance.Money >= minMoneyToTriggerCat1 &&
            SceneInstance<GameManager>.Instance.Money < minMoneyToTriggerCat2)
        {
            return 1;
        }
        else if (SceneInstance<GameManager>.Instance.Money >= minMoneyToTriggerCat2)
        {
            return 2;
        }

        return 0;
    }

    public void AddMainCount()
    {
        // Below category 1 the counter does not advance at all.
        if (CheckCategory() == 0)
        {
            return;
        }

        currMainCount++;

        if (CheckCategory() == 1)
        {
            if (currMainCount >= triggerTiapMainBrapaKali)
            {
                // The integer Random.Range gives 0 to 99, so a chance of 30 arrests on 30 of 100
                // values. With the default 5 per failure, a failed roll at 30 makes the next one
                // 35, and at 100 or more every roll arrests.
                if (UnityEngine.Random.Range(0, 100) < chanceKetangkepCat1)
                {
                    Ketangkep();
                    currMainCount = 0;
                    chanceKetangkepCat1 = startingChanceKetangkepCat1;
                    chanceKetangkepCat2 = startingChanceKetangkepCat2;
                }
                else
                {
                    chanceKetangkepCat1 += chancePercentAdditionEveryFail;
                    chanceKetangkepCat2 += chancePercentAdditionEveryFail;
                }
            }
        }
        else if (CheckCategory() == 2)
        {
            if (currMainCount >= triggerTiapMainBrapaKali)
            {
                if (UnityEngine.Random.Range(0, 100) < chanceKetangkepCat2)
                {
                    Ketangkep();
                    currMainCount = 0;
                    chanceKetangkepCat1 = startingChanceKetangkepCat1;
                    chanceKetangkepCat2 = startingChanceKetangkepCat2;
                }
                else
                {
                    chanceKetangkepCat1 += chancePercentAdditionEveryFail;
                    chanceKetangkepCat2 += chancePercentAdditionEveryFail;
                }
            }
        }
    }

    void Ketangkep()
    {
        // The flag is saved before the popup delay, so quitting during the arrest replays it on
        // the next Start.
        SaveLoadDataManager.Instance.PlayerSaveData.IsPoliceCaught = true;
        Singleton<AudioManager>.Instance.PlayAudio("drama");
        ketangkepPopUp.SetActive(true);
        // Bebas sets IsWarnetOpen true again on release.
        SceneInstance<GameManager>.Instance.IsWarnetOpen = false;

        LeanTween.delayedCall(ketangkepPopUpDur, () =>
        {
            Singleton<UIUtilityManager>.Instance.FadeTransition(
                        () =>
                        {
                            ketangkepPopUp.SetActive(false);
                            // This runs in the callback handed to FadeTransition. Any interaction
                            // is dropped before the teleport, and movement stays off until
                            // MasukPenjara turns it back on.
                            SceneInstance<GameManager>.Instance.playerInteractScript.ExitInteract();
                            SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
                            SceneInstance<GameManager>.Instance.SetPlayerCanMove(false);
                            TeleportPlayer(playerKetangkepPos);
                            police.transform.position = policeStartPos.position;
                            police.gameObject.SetActive(true);
                            police.SetTarget(policeEndPos);
                            Singleton<AudioManager>.Instance.PlayAudio("police");
                        }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
        });
    }

    public void MasukPenjara()
    {
        // The toilet spawns only on the first jailing; recording FirstTimePenjara as completed
        // keeps later jailings from adding another.
        if (!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.FirstTimePenjara.ToString()))
        {
            GameObject toilet = Instantiate(_toiletPrefab, SceneInstance<GameManager>.Instance.WarnetItemParent);
            toilet.transform.position = _spawnPos.position;
            toilet.transform.rotation = _spawnPos.rotation;

            //Update content, kasih item toilet
            SaveLoadDataManager.Instance.AddUpdateCompleted(UpdateID.FirstTimePenjara.ToString(), false);
        }

        SaveLoadDataManager.Instance.PlayerSaveData.IsInJail = true;
        SceneInstance<GameManager>.Instance.IsWarnetOpen = false;

        //reset
        PoliceHitCount = 0;

        Singleton<AudioManager>.Instance.PlayAudio("jailed");

        Singleton<UIUtilityManager>.Instance.FadeTransition(
                    () =>
                    {
                        SceneInstance<GameManager>.Instance.SetPlayerCanMove(false);
                        TeleportPlayer(playerJailPos);
                        SceneInstance<GameManager>.Instance.SetPlayerCanMove(true);
                        police.gameObject.SetActive(false);

                        foreach (var p in prisoner)
                        {
                            // Each prisoner's Reset rebuilds its offer from the money at this
                            // moment.
                            p.Reset();
                        }
                    }, null, 1.25f, 2f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    public void Bebas(bool isAds = false)
    {
        // The ad route releases the player without paying.
        if (!isAds)
        {
            SceneInstance<GameManager>.Instance.Money -= GetTotalPrisonerCost();
            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        SaveLoadDataManager.Instance.PlayerSaveData.IsInJail = false;

        Singleton<UIUtilityManager>.Instance.FadeTransition(
                    () =>
                    {
                        SceneInstance<GameManager>.Instance.IsWarnetOpen = true;
                        SceneInstance<GameManager>.Instance.playerInteractScript.ExitInteract();
                        SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
                        SceneInstance<GameManager>.Instance.SetPlayerCanMove(false);
                        TeleportPlayer(playerFreePos);
                        SceneInstance<GameManager>.Instance.SetPlayerCanMove(true);
                    }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    public float GetTotalPrisonerCost()
    {
        // Example with defaults: Money 100,000,000 gives 5,000,000 + 100,000,000 × 5 / 100 =
        // 10,000,000.
        return payPrisonerCost + SceneInstance<GameManager>.Instance.Money * payPrisonerAdditionalPercent / 100;
    }

    public void TeleportPlayer(Transform trans)
    {
        // Moves the playerFirstPersonController's transform; MasukPenjara and Bebas switch
        // movement off around this call.
        SceneInstance<GameManager>.Instance.playerFirstPersonController.transform.position = trans.position;
        SceneInstance<GameManager>.Instance.playerFirstPersonController.transform.rotation = trans.rotation;
    }
}
