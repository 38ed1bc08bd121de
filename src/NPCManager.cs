/*
 * While GameManager reports night and IsWarnetOpen, two independent timers each roll a spawn
 * chance through the customer spawner once their period elapses: one for tuyul and one for hantu.
 * Outside those conditions the timers pause and are not reset.
 */
using UnityEngine;

public class NPCManager : MonoBehaviour
{
    [Header("Tuyul")]
    public float tuyulSpawnDurSec;
    public float tuyulSpawnChance;
    public float tuyulNyolongAnimDur;
    public float tuyulNyolongAmountPercent;
    float tuyulSpawnTimer;

    [Header("Hantu")]
    public float hantuSpawnDurSec;
    public float hantuSpawnChance;
    public float hantuIdleDur;
    float hantuSpawnTimer;

    void Start()
    {
    }


    void Update()
    {
        if(SceneInstance<GameManager>.Instance.dayNightManager.IsNight
            && SceneInstance<GameManager>.Instance.IsWarnetOpen)
        {
            tuyulSpawnTimer += Time.deltaTime;
            if (tuyulSpawnTimer >= tuyulSpawnDurSec)
            {
                tuyulSpawnTimer = 0;
                // Random.Range(0,100) returns the integers 0 to 99, so a chance of 30 spawns on
                // about 30 of 100 rolls and a value of 100 or more always spawns.
                if (Random.Range(0, 100) < tuyulSpawnChance)
                {
                    SceneInstance<GameManager>.Instance.customerSpawner.SpawnTuyul();
                }
            }

            hantuSpawnTimer += Time.deltaTime;
            if (hantuSpawnTimer >= hantuSpawnDurSec)
            {
                hantuSpawnTimer = 0;
                if (Random.Range(0, 100) < hantuSpawnChance)
                {
                    SceneInstance<GameManager>.Instance.customerSpawner.SpawnHantu();
                }
            }
        }
    }
}
