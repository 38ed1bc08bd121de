/*
 * Runs a jail NPC that offers to free the player. PoliceSystemManager.MasukPenjara calls Reset on
 * each prisoner. Reset re-arms the collider, hides prisoners flagged for ads, and rewrites the
 * two-language offer with the current cost. Execute then frees the player by paying through Bebas.
 */
using UnityEngine;

public class OnTriggerNPCPrisoner : MonoBehaviour, ITriggerEvent
{
    public TextMeshProUGUILanguage text;
    Collider coll;

    [Header("Ads")]
    [SerializeField] private bool _isAds;

    private void Awake()
    {
        coll = GetComponent<Collider>();
    }

    private void Start()
    {
        CheckAds();
    }

    void CheckAds()
    {
        if (_isAds) gameObject.SetActive(false);
    }

    public void Reset()
    {
        // Reset can run on a prisoner whose Awake never ran because it started inactive, so the
        // collider is fetched here when it is missing.
        if (coll)
        {
            coll.enabled = true;
        }
        else
        {
            coll = GetComponent<Collider>();
            coll.enabled = true;
        }

        CheckAds();

        text.gameObject.SetActive(false);

        if (_isAds) text.stringText = new string[] { 
            "Hug me, and I'll help you escape for free", 
            "Peluk gue woi, entar gue bantu kabur secara gratis" };
        else text.stringText = new string[] { "Pay me Lp" +
                TextFormat.CurrencyDigit(SceneInstance<GameManager>.Instance.policeManager.GetTotalPrisonerCost()) + " and I'll help you escape", 
                "Bayar gue Lp" + 
                TextFormat.CurrencyDigit(SceneInstance<GameManager>.Instance.policeManager.GetTotalPrisonerCost()) + 
                " entar gue bantu kabur" };
        
        text.gameObject.SetActive(true);
    }

    public void Execute()
    {
        coll.enabled = false;
        SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
        // Bebas is always passed false here, so the amount from GetTotalPrisonerCost is taken out
        // of Money.
        SceneInstance<GameManager>.Instance.policeManager.Bebas(false);
    }
}
