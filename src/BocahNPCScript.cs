/*
 * Moves an NPC derived from SpecialNPCParentScript through CustomerState values. In WalkToPC it
 * steers its NavMeshAgent toward target every frame until it is within targetMinDist on the
 * horizontal plane, then snaps to the target's position and rotation, switches to OnPC and sets
 * the Nonton animator flag. In Exit it heads to exitTarget and, on arrival, lowers the spawner's
 * count, leaves emakScript's targets and destroys itself. Berantem and BocahDipukulKabur are
 * public entry points that change state and animation from outside Update.
 */
using UnityEngine;
using UnityEngine.AI;

public class BocahNPCScript : SpecialNPCParentScript
{
    public AudioClip[] hitSounds;

    AudioSource sfx;

    private bool udhDipukul;

    /// <summary>
    /// Caches components into fields inherited from SpecialNPCParentScript; Awake runs before
    /// Start, so nmAgent is ready when Start sets its priority.
    /// </summary>
    private void Awake()
    {
        coll = GetComponent<Collider>();
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    void Start()
    {
        state = CustomerState.WalkToPC;
        // The integer Random.Range excludes its upper bound, so the priority is 0 to 99, letting
        // crowded agents give way to each other in varied order.
        nmAgent.avoidancePriority = Random.Range(0, 100);
    }

    void Update()
    {
        if(state == CustomerState.WalkToPC)
        {
            if(nmAgent.isOnNavMesh)
            {
                if (nmAgent.destination != null)
                {
                    if(target != null)
                        nmAgent.SetDestination(target.position);
                }
            }

            //kalau udah deket banget sama player
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(target.position.x, 0, target.position.z)) < targetMinDist)
            {
                // The agent is turned off before the transform is set directly, so it cannot steer
                // the NPC away from the snapped pose.
                nmAgent.enabled = false;
                transform.position = target.position;
                transform.rotation = target.rotation;

                state = CustomerState.OnPC;

                anim.SetBool("Nonton", true);
            }
        }
        else if(state == CustomerState.Exit)
        {
            if (nmAgent.isOnNavMesh)
            {
                if (nmAgent.destination != null)
                {
                    if(exitTarget != null)
                        nmAgent.SetDestination(exitTarget.position);
                }
            }

            //kalau udah deket banget sama exit point
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(exitTarget.position.x, 0, exitTarget.position.z)) < targetMinDist)
            {
                // The spawner count is lowered and the emak target removed before Destroy, so
                // neither keeps a reference to this NPC.
                SceneInstance<GameManager>.Instance.customerSpawner.currBocahSDSpawned--;

                SceneInstance<GameManager>.Instance.emakScript.RemoveTarget(transform);

                Destroy(gameObject);
            }
        }
    }

    public void PlaySFX()
    {
        sfx.clip = hitSounds[Random.Range(0, hitSounds.Length)];
        sfx.Play();
    }

    public void Berantem(Transform bocah)
    {
        state = CustomerState.Berantem;

        transform.LookAt(new Vector3(bocah.position.x, transform.position.y, bocah.position.z));

        anim.SetBool("Berantem", true);

        // Picks starting variant 0, 1 or 2, because the integer upper bound is excluded.
        anim.SetInteger("StartBerantem", Random.Range(0, 3));
    }

    public void BocahDipukulKabur()
    {
        // udhDipukul limits target removal and quest progress to the first hit only; later hits
        // still play a sound and run the state branch below.
        if (!udhDipukul)
        {
            SceneInstance<GameManager>.Instance.emakScript.RemoveTarget(transform);
            Singleton<QuestManager>.Instance.AddQuestProgress("Emak1", 1);
        }
        udhDipukul = true;

        // In Berantem the NPC stays and pc ends the fight; in any other state it is dropped from
        // pc and runs Kabur.
        if (state == CustomerState.Berantem)
        {
            pc.SelesaiBerantem();
        }
        else
        {
            pc.RemoveBocahDitonjok(this);

            Kabur();           
        }

        PlaySFX();
    }

    public override void Kabur()
    {
        base.Kabur();

        anim.SetBool("Nonton", false);
        anim.SetBool("Berantem", false);
    }

    public override void Exit()
    {
        base.Exit();

        anim.SetBool("Nonton", false);
        anim.SetBool("Berantem", false);
    }
}
