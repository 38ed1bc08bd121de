/*
 * Runs a breakable door whose health starts at hitToBreak. Each third of that health shows a
 * different model from doors, and reaching zero disables the collider and sets a flag in the save
 * data. Initialize must run before HitDoor, because it fetches the Collider and AudioSource and
 * sets maxHealth. On the first break recorded under a completed-update ID, the door spawns
 * configured build items under the warnet item parent.
 */
using UnityEngine;

public class PintuWarnetMusangScript : MonoBehaviour
{
    /// <summary>
    /// Starting and maximum health; with HitDoor's default damage of 1, it is the number of hits.
    /// </summary>
    public float hitToBreak;
    private float maxHealth;

    private float _currHealth;

    public GameObject[] doors;
    public GameObject hitParticle, destroyParticle;
    public AudioClip doorHitSound, doorBreakSound;

    [Space]
    private Collider coll;
    private AudioSource sfx;

    [SerializeField] private WarnetObjectData[] _objectsToSpawn;

    public float CurrHealth
    {
        get => _currHealth;
        set
        {
            _currHealth = value;

            // All models are hidden first so only the matching one is shown; doors needs at least
            // four entries, from index 3 (intact) to 0 (broken).
            foreach (GameObject door in doors)
                door.SetActive(false);

            // With maxHealth 9: above 6 shows doors[3], above 3 up to 6 shows doors[2], above 0 up
            // to 3 shows doors[1], and 0 or less shows doors[0].
            if (_currHealth > maxHealth * 2 / 3)
                doors[3].SetActive(true);
            else if (_currHealth <= maxHealth * 2 / 3 && _currHealth > maxHealth * 1 / 3)
                doors[2].SetActive(true);
            else if (_currHealth <= maxHealth * 1/ 3 && _currHealth > 0)
                doors[1].SetActive(true);
            else if (_currHealth <= 0)
            {
                doors[0].SetActive(true);
                coll.enabled = false;
                SaveLoadDataManager.Instance.PlayerSaveData.IsWarnetRivalDestroyed = true;
            }
        }
    }

    public void Initialize()
    {
        coll = GetComponent<Collider>();
        sfx = GetComponent<AudioSource>();

        maxHealth = hitToBreak;
        CurrHealth = hitToBreak;

        // A door saved as destroyed starts broken, which runs the zero-health branch of the
        // setter.
        if (SaveLoadDataManager.Instance.PlayerSaveData.IsWarnetRivalDestroyed)
            CurrHealth = 0;
    }

    public void HitDoor(float dmg = 1)
    {
        CurrHealth -= dmg;

        // Reads the health after the setter has run, so the final hit plays the break effects
        // instead of the hit effects.
        if(CurrHealth > 0)
        {
            if (hitParticle != null)
                Instantiate(hitParticle, transform.position, hitParticle.transform.rotation);

            sfx.clip = doorHitSound;
            sfx.Play();
        }
        else
        {
            if (destroyParticle != null)
                Instantiate(destroyParticle, transform.position, destroyParticle.transform.rotation);

            sfx.clip = doorBreakSound;
            sfx.Play();

            // The completed-update ID limits the spawn to one time per save, so later breaks do
            // not spawn the items again.
            if (!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.WarnetRival.ToString()))
            {
                foreach (WarnetObjectData obj in _objectsToSpawn)
                {
                    GameObject newObject = Instantiate(SceneInstance<DataManager>.Instance
                        .GetBuildItemPrefab(obj.ObjectID).Prefab, SceneInstance<GameManager>.Instance.WarnetItemParent);
                    // Position and rotation are set in world space after parenting, so the
                    // parent's transform does not offset them.
                    newObject.transform.position = obj.ObjectPos;
                    newObject.transform.rotation = obj.ObjectRot;
                }

                SaveLoadDataManager.Instance.AddUpdateCompleted(UpdateID.WarnetRival.ToString());
            }
        }
    }
}
