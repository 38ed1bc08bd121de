/*
 * An item that can be picked up, thrown or disposed of. While it stays inside a trigger tagged
 * TrashArea, a timer counts up. Once the timer reaches GameManager's trashPartsDuration, the item
 * spawns its effect at ground level and is recycled or scored at a wishing well, depending on the
 * area's flag. It then counts trash quest progress if marked as trash and is destroyed. Leaving
 * the area resets the timer. Thrown can schedule a delayed destroy that spawns the effect and
 * fires onThrowDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class PickablesScript : MonoBehaviour
{
    public BuildSystem.BuildItem itemToPlace;
    public ShopItemPC Shopitem;
    public Vector3 positionOnCam;
    public Vector3 rotationOnCam;

    private bool isInTrashArea = false;
    /// <summary>
    /// Seconds spent continuously inside the current trash area; reset on exit.
    /// </summary>
    private float timer = 0f;

    public GameObject trashedEffect;
    public UnityEvent onThrowDestroy;

    private bool _isPartOfSet = false;
    [Header("Kalo gak mau destroy masukin -1")]
    public float destroyOnThrowDelay = -1.0f;

    [Header("Special cases")]
    [SerializeField]
    private bool _isTrash = false;

    /// <summary>
    /// Set on entering a trash area and cleared on leaving; it decides whether the item is recycled
    /// or scored.
    /// </summary>
    private EntityEnumFlag trashAreaFlag;

    public bool IsPartOfSet
    {
        get { return _isPartOfSet; }
        set { _isPartOfSet = value; }
    }

    void Update()
    {
        // Both checks are needed: OnTriggerStay sets the flag, and only an area with an
        // EntityEnumFlag component runs the timer.
        if (isInTrashArea && trashAreaFlag)
        {
            timer += Time.deltaTime;

            if (timer >= SceneInstance<GameManager>.Instance.trashPartsDuration)
            {
                // The effect is placed at a fixed height of 0.1 instead of the item's own height.
                SpawnDestroyParticle(true);

                // The area flag must equal exactly one value, while the stolen-item check uses
                // HasFlag, so the item's flag can combine several values.
                if (trashAreaFlag.EntityEnum == EntityEnum.RecycleArea)
                {
                    SceneInstance<GameManager>.Instance.RecycleItem(Shopitem);
                    EntityEnumFlag itemFlag = GetComponent<EntityEnumFlag>();
                    if (itemFlag != null && itemFlag.EntityEnum.HasFlag(EntityEnum.StolenItem))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-6", 1);
                    }
                }
                else if (trashAreaFlag.EntityEnum == EntityEnum.WishingWell)
                {
                    // Any other area flag still destroys the item, but it gives neither recycling
                    // nor points.
                    SceneInstance<WishingWellSceneInstance>.Instance.AddPoint(itemToPlace.wishingWellPoint);
                }

                // Destroy is deferred to the end of the frame, so the quest update below still
                // runs.
                Destroy(gameObject);

                if (_isTrash)
                {
                    Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-4", 1);
                }
            }
        }
    }

    /// <summary>
    /// Tinggal di panggil kalo item nya itu item yg bisa di lempar
    /// </summary>
    public void Thrown()
    {
        // Uses an exact comparison, so any value other than -1, including 0, schedules the
        // destroy.
        if (destroyOnThrowDelay != -1.0f)
        {
            // The call is tied to this object, so the effect, the event and the destroy all run
            // together after the delay.
            LeanTween.delayedCall(this.gameObject, destroyOnThrowDelay,
            () =>
            {
                SpawnDestroyParticle();
                onThrowDestroy?.Invoke();
                Destroy(this.gameObject);
            });
        }
    }

    public void SpawnDestroyParticle(bool onGround = false)
    {
        if (trashedEffect != null)
        {
            Instantiate(
                trashedEffect,
                new Vector3(
                    transform.position.x,
                    onGround ? 0.1f : transform.position.y,
                    transform.position.z),
                trashedEffect.transform.rotation
                );
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("TrashArea"))
        {
            // GetComponent may return null, which keeps the timer in Update from running for this
            // area.
            trashAreaFlag = other.GetComponent<EntityEnumFlag>();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("TrashArea"))
        {
            // Set every frame while overlapping, so the timer starts from the first stay frame
            // after entering.
            isInTrashArea = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("TrashArea"))
        {
            isInTrashArea = false;
            trashAreaFlag = null;
            // Leaving restarts the countdown from zero on the next entry.
            timer = 0f;
        }
    }
}
