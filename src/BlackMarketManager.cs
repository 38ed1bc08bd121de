/*
 * At Start, spawns one ShopUIContent under _blackMarketParent for each configured ShopItemPC. It
 * then shows the app icon only during midnight, by listening to the day-night manager's midnight
 * start and done events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlackMarketManager : MonoBehaviour
{
    [SerializeField] private ShopItemPC[] _blackMarketShopitems;

    [SerializeField] private ShopUIContent _shopUIContentPrefab;
    [SerializeField] private Transform _blackMarketParent;

    [Space]
    [SerializeField] private GameObject _appIcon;

    private void Start()
    {
        foreach (var item in _blackMarketShopitems) 
        {
            ShopUIContent shopUIContent = Instantiate(_shopUIContentPrefab, _blackMarketParent);
            shopUIContent.SetShopUIContent(item);
        }

        // Day & Night event 
        SceneInstance<GameManager>.Instance.dayNightManager.OnMidnightStartEvent.AddListener(() =>
        {
            SetAppIcon(true);
        });

        SceneInstance<GameManager>.Instance.dayNightManager.OnMidnightDoneEvent.AddListener(() =>
        {
            SetAppIcon(false);
        });

        // The events only fire when midnight begins or ends, so the icon is set once from
        // IsMidnight, which covers a Start that runs during midnight.
        SetAppIcon(SceneInstance<GameManager>.Instance.dayNightManager.IsMidnight);
    }

    public void SetAppIcon(bool state)
    {
        _appIcon.SetActive(state);
    }

}
