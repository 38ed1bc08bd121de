/*
 * Runs a wishing well that only takes offerings at night, totals their points, shows how far the
 * total has got through statue particles, and hands out a random reward item when the player
 * interacts. AddPoint changes the shared _currentPoint total and refreshes the statue effects.
 * Interact leads to RewardWishingWell, which chooses an item list by tier, spawns one item and
 * resets the total. GetCurrentTier turns the total into a tier for both the reward choice and
 * CheckStatusParticle. Day and night listeners switch the interaction trigger and refresh the
 * effects.
 */
using UnityEngine;

public class WishingWellSceneInstance : SceneInstance<WishingWellSceneInstance>
{
    private enum WishingWellTier
    {
        Low,
        Medium,
        High,
        None
    }

    /// <summary>
    /// Running total of offered points, read by GetCurrentTier. It is set back to 0 after a reward
    /// or after an offering worth -1.
    /// </summary>
    private int _currentPoint;

    /// <summary>
    /// Each popup array holds two variants of the same message, and PopUpTextLanguage receives the
    /// whole array.
    /// </summary>
    private string[] POPUP_TEXT_POINT = new string[]
    {
        "She likes your item, give her more",
        "Barangmu disukai oleh dia, coba berikan lebih"
    };

    private string[] POPUP_TEXT_POINT2 = new string[]
    {
        "She likes this very much",
        "Barang ini disukai banget sama dia"
    };
    private string[] POPUP_TEXT_NO_POINT = new string[]
    {
        "She doesn't seem to like your item...",
        "Dia tidak suka barangmu..."
    };
    private string[] POPUP_TEXT_HORROR = new string[]
    {
        "??? : I DID NOT FORGET!",
        "??? : AKU TIDAK LUPA MAS!"
    };

    private string[] POPUP_TEXT_SIANG = new string[]
    {
        "Your item mysteriously disappeared, try again at night?",
        "Barangmu menghilang secara misterius, coba lagi di malam hari?"
    };

    [Header("Tiers")]
    [SerializeField] private GameObject[] _tier0Items;    
    [SerializeField] private GameObject[] _tier1Items;    
    [SerializeField] private GameObject[] _tier2Items;    
    [SerializeField] private GameObject[] _tier3Items;

    /// <summary>
    /// Shown when the player collects with 1 to 9 points, where the tier is None and a tier-0 item
    /// is given.
    /// </summary>
    string[] POPUP_TEXT_KOSONG = new string[]
    {
        "You need to give her more than that...",
        "Barangmu disukai oleh dia, coba berikan lebih"
    };

    [Header("Spawner")]
    [SerializeField] private Transform[] _spawners;    

    [Header("Particle")]
    [SerializeField] private ParticleSystem _particleWishingWell;
    [SerializeField] private ParticleSystem[] _statueEffect;

    [Header("Colors")]
    [SerializeField] private Color _textColor = Color.red;

    [Header("Trigger")]
    [SerializeField] private GameObject _trigger;

    /// <summary>
    /// The listeners keep the trigger active only at night. The last call brings the statue effects
    /// in line with the total as the scene starts.
    /// </summary>
    private void Start()
    {
        GameManager.Instance.dayNightManager.OnNightStartEvent.AddListener(() => {
            _trigger.SetActive(true);
            CheckStatusParticle();
        });

        GameManager.Instance.dayNightManager.OnDayStartEvent.AddListener(() => {
            _trigger.SetActive(false);
            CheckStatusParticle();
        });

        CheckStatusParticle();
    }

    public void AddPoint(int point)
    {
        if (GameManager.Instance.dayNightManager.IsNight)
        {
            // An offering worth -1 does not add points. It wipes the total, plays the horror popup
            // and audio, and adds progress to the "Shaman3" quest.
            if (point == -1)
            {
                UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_HORROR, 3, Color.red);
                _particleWishingWell.Play();

                _currentPoint = 0;
                AudioManager.Instance.PlayAudio("drama");
                QuestManager.Instance.AddQuestProgress("Shaman3", 1);
            }
            else
            {
                if (point > 0)
                {
                    // An offering worth more than 1 point gets the stronger praise message.
                    if (point > 1)
                        UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_POINT2, 3, _textColor);
                    else
                        UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_POINT, 3, _textColor);

                    AudioManager.Instance.PlayAudio("wishingwellPoint");
                }
                else
                {
                    UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_NO_POINT, 3, _textColor);
                    AudioManager.Instance.PlayAudio("billingTolak");
                }
                _particleWishingWell.Play();

                // Zero adds nothing, while a positive value raises the total. For example, 8 plus
                // 3 gives 11, which moves the tier from None to Low.
                _currentPoint += point;
            }

            CheckStatusParticle();
        }
        else
        {
            // In daytime no points are counted and a null colour is passed, but the well particles
            // still play.
            UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_SIANG, 3, null);
            _particleWishingWell.Play();
        }
    }

    public void Interact()
    {
        // Rewards need a positive total and night. After the reward, the player's trigger event is
        // cleared.
        if(_currentPoint > 0 && GameManager.Instance.dayNightManager.IsNight)
        {
            RewardWishingWell();

            GameManager.Instance.playerInteractScript.ClearTriggerEvent();
        }

    }

    private void RewardWishingWell()
    {
        GameObject[] currentTier;
        WishingWellTier tier = GetCurrentTier();

        // Low gives tier-1 items, Medium tier-2 and High tier-3. Any other tier adds a popup and a
        // sound and gives a tier-0 item.
        switch (tier)
        {
            case WishingWellTier.Low:
                currentTier = _tier1Items;
                break;
            case WishingWellTier.Medium:
                currentTier = _tier2Items;
                break;
            case WishingWellTier.High:
                currentTier = _tier3Items;
                break;
            default:
                UIUtilityManager.Instance.PopUpTextLanguage(POPUP_TEXT_KOSONG, 3, _textColor);
                AudioManager.Instance.PlayAudio("duck");
                currentTier = _tier0Items;
                break;
        }

        // Random.Range with integer bounds excludes its upper bound, so both indexes stay inside
        // their arrays. The item is created under a random spawner and then moved under
        // WarnetItemParent. Setting transform.parent keeps its world position.
        GameObject obj = Instantiate(currentTier[Random.Range(0, currentTier.Length)], _spawners[Random.Range(0, _spawners.Length)]);
        obj.transform.parent = GameManager.Instance.WarnetItemParent;
        AudioManager.Instance.PlayAudio("wishingwellInteract");

        // Resetting the total drops the tier to None, so the following CheckStatusParticle stops
        // every statue effect.
        _currentPoint = 0;
        CheckStatusParticle();
    }

    /// <summary>
    /// At most one of the first three statue effects plays, matching the tier, and the other two
    /// are stopped.
    /// </summary>
    private void CheckStatusParticle()
    {
        WishingWellTier tier = GetCurrentTier();

        switch (tier)
        {
            case WishingWellTier.Low:
                _statueEffect[0].Play();
                _statueEffect[1].Stop();
                _statueEffect[2].Stop();
                break;
            case WishingWellTier.Medium:
                _statueEffect[0].Stop();
                _statueEffect[1].Play();
                _statueEffect[2].Stop();
                break;
            case WishingWellTier.High:
                _statueEffect[0].Stop();
                _statueEffect[1].Stop();
                _statueEffect[2].Play();
                break;
            default:
                _statueEffect[0].Stop();
                _statueEffect[1].Stop();
                _statueEffect[2].Stop();
                break;
        }
    }

    private WishingWellTier GetCurrentTier()
    {
        WishingWellTier currentTier = WishingWellTier.None;

        // A total of 9 or less, negatives included, stays None. 10 to 19 is Low, 20 to 29 is
        // Medium, and 30 or more is High.
        if (_currentPoint >= 10 && _currentPoint < 20)
        {
            currentTier = WishingWellTier.Low;
        }
        else if (_currentPoint >= 20 && _currentPoint < 30)
        {
            currentTier = WishingWellTier.Medium;
        }
        else if (_currentPoint >= 30)
        {
            currentTier = WishingWellTier.High;
        }
        return currentTier;
    }
}
