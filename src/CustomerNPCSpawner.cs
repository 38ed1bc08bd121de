/*
 * Instantiates NPCs at a random spawn point and hands each its targets. SpawnCustomer rolls one
 * number to choose between a sultan, an SMP customer or an ordinary customer. It honours per-type
 * caps whose counters the customers lower again when they leave, and SMP customers get their own
 * chair target. The other methods spawn Guru, Bocah, bomber, Tuyul and Hantu NPCs, each from a
 * random prefab of its array. GetRandomSpawnPoint exposes the same spawn-point draw.
 */
using UnityEngine;

public class CustomerNPCSpawner : MonoBehaviour
{
    public Transform[] spawnPoints;

    public GameObject[] customerPrefab;
    [Header("Customer Bocah SMP")]
    public int bocahSMPMaxSpawnLimit = 5;
    /// <summary>
    /// Raised here on each SMP spawn and lowered by CustomerNPCScript when such a customer reaches
    /// the exit; compared against bocahSMPMaxSpawnLimit.
    /// </summary>
    public int currBocahSMPSpawned = 0;
    public GameObject[] bocahSMPPrefab;


    public GameObject[] guruPrefab;
    [Header("Bocah SD")]
    public int bocahSDMaxSpawnLimit = 10;
    /// <summary>
    /// Raised by SpawnBocahNonton on every call.
    /// </summary>
    public int currBocahSDSpawned = 0;
    public GameObject[] bocahPrefab;
    [Header("Bomber")]
    public GameObject bomberPrefab;
    /// <summary>
    /// Bomber targets per room; room 2 is only drawn once GameManager.IsUnlockWall is true.
    /// </summary>
    public Transform[] bomberTargetRoom1;
    public Transform[] bomberTargetRoom2;
    [Header("Sultan")]
    public int sultanMaxSpawnLimit = 5;
    /// <summary>
    /// Raised here on each sultan spawn and lowered by CustomerNPCScript when a sultan reaches the
    /// exit; compared against sultanMaxSpawnLimit.
    /// </summary>
    public int currSultanSpawned = 0;
    public GameObject[] sultanPrefab;

    [Header("Tuyul")]
    public GameObject[] tuyulPrefab;
    public Transform tuyulTarget;

    [Header("Hantu")]
    public GameObject[] hantuPrefab;
    public Transform hantuTarget;

    public GameObject SpawnCustomer(Transform chairTarget, Transform bocahSMPChairTarget, ComputerSetScript pc)
    {
        GameObject prefabToSpawn;
        bool isSMP = false;

        // Random.Range with int bounds returns 0 to 99, stored as a float. Example with
        // sultanSpawnChance 10 and bocahSMPSpawnChance 20: rolls 0–10 take the sultan branch,
        // 11–30 the SMP branch and 31–99 an ordinary customer. The <= makes the sultan band 11
        // values wide.
        float rand = Random.Range(0, 100);

        if (rand <= SceneInstance<GameManager>.Instance.sultanSpawnChance)
        {
            // Winning the roll is not enough: a sultan only spawns when GameManager.IsSultan is
            // true and the cap is not reached; otherwise an ordinary customer takes the slot.
            if(SceneInstance<GameManager>.Instance.IsSultan && currSultanSpawned < sultanMaxSpawnLimit)
            {
                prefabToSpawn = sultanPrefab[Random.Range(0, sultanPrefab.Length)];
                currSultanSpawned++;
            }
            else
            {
                prefabToSpawn = customerPrefab[Random.Range(0, customerPrefab.Length)];
            }
        }
        else if(rand > SceneInstance<GameManager>.Instance.sultanSpawnChance && rand <= SceneInstance<GameManager>.Instance.sultanSpawnChance + SceneInstance<GameManager>.Instance.bocahSMPSpawnChance)
        {
            // A capped-out SMP roll also falls back to an ordinary customer, and isSMP stays false
            // so the normal chair target is used.
            if(currBocahSMPSpawned < bocahSMPMaxSpawnLimit)
            {
                prefabToSpawn = bocahSMPPrefab[Random.Range(0, bocahSMPPrefab.Length)];
                isSMP = true;
                currBocahSMPSpawned++;
            }
            else
            {
                prefabToSpawn = customerPrefab[Random.Range(0, customerPrefab.Length)];
            }
        }
        else
        {
            prefabToSpawn = customerPrefab[Random.Range(0, customerPrefab.Length)];
        }
        
        Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        // The prefab's own rotation is used, not the spawn point's.
        GameObject newCust = Instantiate(prefabToSpawn, spawnPoint.position, prefabToSpawn.transform.rotation);
        // isSMP decides which chair the customer walks to; the spawn point is passed along as the
        // third SetTarget argument.
        newCust.GetComponent<CustomerNPCScript>().SetTarget(isSMP? bocahSMPChairTarget:chairTarget, pc, spawnPoint);

        return newCust;
    }

    public void SpawnGuru(Transform target, ComputerSetScript pc)
    {
        Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        // Rotation comes from the first guru prefab, whichever prefab is instantiated.
        GameObject newGuru = Instantiate(guruPrefab[Random.Range(0, guruPrefab.Length)], spawnPoint.position, guruPrefab[0].transform.rotation);
        newGuru.GetComponent<GuruNPCScript>().SetTarget(target, pc, spawnPoint);
    }

    public GameObject SpawnBocahNonton(Transform chairTarget, ComputerSetScript pc)
    {
        // Counts every call, before the NPC is created.
        currBocahSDSpawned++;
        Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        GameObject beneran = Instantiate(bocahPrefab[Random.Range(0, bocahPrefab.Length)], spawnPoint.position, bocahPrefab[0].transform.rotation);
        beneran.GetComponent<BocahNPCScript>().SetTarget(chairTarget, pc, spawnPoint);
        return beneran;
    }

    #region Bomber
    public void SpawnBomberRandomTarget()
    {
        Transform target;

        // Random.Range(0, 2) yields 0 or 1, giving each room an even chance once the wall is
        // unlocked; otherwise room 1 is forced.
        int randRoomToTarget = SceneInstance<GameManager>.Instance.IsUnlockWall ? Random.Range(0, 2) : 0;

        if (randRoomToTarget == 0)
        {
            target = bomberTargetRoom1[Random.Range(0, bomberTargetRoom1.Length)];
        }
        else
        {
            target = bomberTargetRoom2[Random.Range(0, bomberTargetRoom2.Length)];
        }

        SpawnBomber(target);
    }

    public GameObject SpawnBomber(Transform target)
    {
        int randSpawnPoint = Random.Range(0, spawnPoints.Length);
        Transform spawnPoint = spawnPoints[randSpawnPoint];
        GameObject newBomber = Instantiate(bomberPrefab, spawnPoint.position, bomberPrefab.transform.rotation);
        newBomber.GetComponent<BomberNPCScript>().SetTarget(target);

        return newBomber;
    }
    #endregion

    #region Tuyul

    public void SpawnTuyul()
    {
        int randSpawnPoint = Random.Range(0, spawnPoints.Length);
        Transform spawnPoint = spawnPoints[randSpawnPoint];
        GameObject newTuyul = Instantiate(tuyulPrefab[Random.Range(0, tuyulPrefab.Length)], spawnPoint.position, tuyulPrefab[0].transform.rotation);
        // Tuyul receives the spawn point as well as the shared tuyulTarget, while Hantu below only
        // gets hantuTarget.
        newTuyul.GetComponent<NPCTuyulScript>().SetTarget(tuyulTarget, spawnPoint);
    }
    #endregion

    #region Hantu

    public void SpawnHantu()
    {
        int randSpawnPoint = Random.Range(0, spawnPoints.Length);
        Transform spawnPoint = spawnPoints[randSpawnPoint];
        GameObject newHantu = Instantiate(hantuPrefab[Random.Range(0, hantuPrefab.Length)], spawnPoint.position, hantuPrefab[0].transform.rotation);
        newHantu.GetComponent<HantuNPCScript>().SetTarget(hantuTarget);
    }
    #endregion


    public Transform GetRandomSpawnPoint()
    {
        return spawnPoints[Random.Range(0, spawnPoints.Length)];
    }
}
