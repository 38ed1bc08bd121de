/*
 * Controls an NPC that walks to hantuTarget, settles there and reports itself to GameManager
 * through AdaHantu. It then stays for npcManager.hantuIdleDur seconds before vanishing, unless its
 * HealthController raises OnDead first. Both endings spawn disappearEffect and remove it from the
 * ShamanScript's targets; only death adds quest progress.
 */
using UnityEngine;
using UnityEngine.AI;

public class HantuNPCScript : MonoBehaviour
{
    CustomerState state;
    NavMeshAgent nmAgent;
    Animator anim;
    HealthController hc;
    public HealthController HealthController { get => hc;}
    AudioSource audio;

    Transform hantuTarget;

    public float targetMinDist;
    public float tweenToPosDur;
    private float timer;
    void Awake()
    {
        // SetTarget must run before the first Update, since hantuTarget is used without a check.
        // The spawner calls it right after Instantiate.
        state = CustomerState.WalkToPC;
        nmAgent = GetComponent<NavMeshAgent>();
        nmAgent.avoidancePriority = Random.Range(0, 100);
        anim = GetComponent<Animator>();

        hc = GetComponent<HealthController>();
        hc.OnDead.AddListener(() => Dead());

        audio = GetComponent<AudioSource>();
    }


    // Update is called once per frame
    void Update()
    {
        // Once the HealthController reports death, Update stops steering and counting.
        if (!hc.isDead)
        {
            if (state == CustomerState.WalkToPC)
            {
                if (nmAgent.isOnNavMesh)
                {
                    if (nmAgent.destination != null)
                    {
                        nmAgent.SetDestination(hantuTarget.position);
                    }
                }

                // Both points are set to the same height, so arrival depends only on horizontal
                // distance.
                if (Vector3.Distance(new Vector3(transform.position.x, 1f, transform.position.z), new Vector3(hantuTarget.position.x, 1f, hantuTarget.position.z)) <= targetMinDist)
                {
                    // The agent is disabled before the tweens so it no longer drives the transform
                    // while LeanTween moves the NPC onto the target pose.
                    nmAgent.enabled = false;
                    state = CustomerState.OnPC;
                    LeanTween.move(gameObject, hantuTarget.position, tweenToPosDur).setEaseInOutSine();
                    LeanTween.rotate(gameObject, hantuTarget.rotation.eulerAngles, tweenToPosDur).setEaseInOutSine();
                    SceneInstance<GameManager>.Instance.AdaHantu();
                }
            }
            else if (state == CustomerState.OnPC)
            {
                // The timer starts at zero and only runs in OnPC, so the stay is measured from
                // arrival.
                timer += Time.deltaTime;

                if(timer >= SceneInstance<GameManager>.Instance.npcManager.hantuIdleDur)
                {
                    Instantiate(disappearEffect, new Vector3(transform.position.x, 1f, transform.position.z), disappearEffect.transform.rotation);
                    if(SceneInstance<GameManager>.Instance != null)
                        SceneInstance<GameManager>.Instance.ShamanScript.RemoveTarget(transform);
                    Destroy(gameObject);
                }
            }
        }
    }

    public void SetTarget(Transform target)
    {
        hantuTarget = target;
    }

    public GameObject disappearEffect;
    /// <summary>
    /// Listener registered in Awake. It stops movement and animation, spawns the effect, clears the
    /// shaman target, adds one progress to the Shaman1 quest and destroys the object.
    /// </summary>
    void Dead()
    {
        nmAgent.enabled = false;
        anim.enabled = false;
        Instantiate(disappearEffect, new Vector3(transform.position.x, 1f, transform.position.z), disappearEffect.transform.rotation);
        if (SceneInstance<GameManager>.Instance != null)
            SceneInstance<GameManager>.Instance.ShamanScript.RemoveTarget(transform);

        Singleton<QuestManager>.Instance.AddQuestProgress("Shaman1", 1);
        Destroy(gameObject);
    }
}
