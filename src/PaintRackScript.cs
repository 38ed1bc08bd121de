/*
 * A shop rack that shows a paint item's price and colour. When the player interacts with it, it
 * sells a paint can that appears at a random spawn point from PaintShopManager. Racks flagged
 * random deactivate themselves at Start, and InteractPaint ignores them. GetFreePaint instead
 * gives a can with a colour drawn from _randomColours.
 */
using TMPro;
using UnityEngine;

public class PaintRackScript : MonoBehaviour
{
    public PaintDataItem data;

    [Header("Mesh")]

    [SerializeField]
    private TextMeshProUGUI _text;

    [SerializeField]
    private MeshRenderer paintCanMesh;

    [SerializeField]
    public int materialIdx;

    [Header("Random")]
    [SerializeField]
    private bool _isRandom;

    [SerializeField]
    private PaintDataItem[] _randomColours;

    void Start()
    {
        if (_isRandom)
        {
            // Random racks are hidden from the start and skip the price and colour setup below.
            gameObject.SetActive(false);
            return;
        }

        _text.text = "Lp" + TextFormat.CurrencyDigit(data.Price);
        SetPaintData();
    }

    public void InteractPaint()
    {
        if (!_isRandom)
        {
            BuyPaint();
        }
    }

    private void BuyPaint()
    {
        // The result code is not used here; only the pass or fail decides which branch runs.
        if (data.CheckPurchase(out int code, SceneInstance<GameManager>.Instance.Money))
        {
            Transform randomPos = SceneInstance<PaintShopManager>.Instance.GetRandomSpawnPoint();
            // Money is deducted before the can is spawned, using the item's own Price.
            SceneInstance<GameManager>.Instance.Money -= data.Price;
            GameObject spawnedPaintCan = Instantiate(SceneInstance<PaintShopManager>.Instance.paintCanPrefab, randomPos.position, randomPos.rotation);
            // Setting PaintID tints the new can right away through its setter.
            spawnedPaintCan.GetComponent<PaintCanScript>().PaintID = data.ItemID;
            // New cans are parented under the game manager's item parent, like the free-paint
            // path.
            spawnedPaintCan.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
            // Shows the no-money text for 3 seconds, passing the whole language set.
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_NO_MONEY, 3f);
        }
    }

    private void GetFreePaint()
    {
        Transform randomPos = SceneInstance<PaintShopManager>.Instance.GetRandomSpawnPoint();
        GameObject spawnedPaintCan = Instantiate(SceneInstance<PaintShopManager>.Instance.paintCanPrefab, randomPos.position, randomPos.rotation);
        // _randomColours must not be empty; the integer Random.Range excludes the upper bound, so
        // every entry can be drawn.
        spawnedPaintCan.GetComponent<PaintCanScript>().PaintID = _randomColours[UnityEngine.Random.Range(0, _randomColours.Length)].ItemID;
        spawnedPaintCan.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

        Singleton<AudioManager>.Instance.PlayAudio("cheer2");
    }

    private void SetPaintData()
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        paintCanMesh.GetPropertyBlock(block, materialIdx);
        // The rack's sample can is tinted from DataManager by the item's ID, not directly from
        // data.color.
        block.SetColor("_BaseColor", SceneInstance<DataManager>.Instance.GetPaintColor(data.ItemID));
        paintCanMesh.SetPropertyBlock(block, materialIdx);
    }

    /// <summary>
    /// One line per language, passed as a set to PopUpTextLanguage.
    /// </summary>
    private static readonly string[] TEXT_NO_MONEY = new string[]
    {
        "CLERK:\"LOL, YOU GOT NO MONEY!\"",
        "PEGAWAI:\"DIH? KISMIN BANGET\""
    };
}
