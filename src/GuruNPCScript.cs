/*
 * Drives an NPC that walks to a target customer and starts a chase on reaching it. It plays its
 * sound, switches to kaburMoveSpeed and asks pc.BocahSMPKabur first; when that returns false, it
 * calls Kabur on the target's CustomerNPCScript. While in WalkToPC it keeps following the target.
 * Once the target is null it destroys itself if it was chasing, or exits otherwise. In Exit it
 * walks to exitTarget and is destroyed on arrival.
 */
using UnityEngine;
using UnityEngine.AI;

public class GuruNPCScript : SpecialNPCParentScript
{

    AudioSource _audio;

    bool isChasing;

    void Awake()
    {
        _audio = GetComponent<AudioSource>();

        coll = GetComponent<Collider>();
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
    }


    // Start is called before the first frame update
    void Start()
    {
        state = CustomerState.WalkToPC;
        nmAgent.avoidancePriority = Random.Range(0, 100);
    }

    // Update is called once per frame
    void Update()
    {
        if (state == CustomerState.WalkToPC)
        {
            // A destroyed or unset target ends the visit: after a chase the NPC disappears on the
            // spot, otherwise it leaves through the exit.
            if(target == null)
            {
                if(isChasing)
                {
                    Destroy(gameObject);
                } else
                {
                    Exit();
                }
            }

            if (nmAgent.isOnNavMesh)
            {
                if (nmAgent.destination != null)
                {
                    if (target != null)
                        nmAgent.SetDestination(target.transform.position);
                }
            }

            // The catch check runs once; after it isChasing stays true and the NPC only keeps
            // following the target.
            if(!isChasing)
            {
                if (target != null)
                {
                    if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(target.position.x, 0, target.position.z)) < targetMinDist)
                    {
                        _audio.Play();
                        isChasing = true;

                        nmAgent.speed = kaburMoveSpeed;
                        anim.SetFloat("Speed", 1);

                        // BocahSMPKabur gets the target first; only when it returns false does the
                        // target flee as an ordinary customer.
                        if (!pc.BocahSMPKabur(target.gameObject))
                        {
                            target.GetComponent<CustomerNPCScript>().Kabur();
                        }
                    }
                }
            }

            //kalo target ada, gak pindah state
            
        } else if(state == CustomerState.Exit)
        {
            if (nmAgent.isOnNavMesh)
            {
                if (nmAgent.destination != null)
                {
                    if (exitTarget != null)
                        nmAgent.SetDestination(exitTarget.transform.position);
                }
            }

            // Arrival at the exit is measured on the ground plane within targetMinDist.
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(exitTarget.position.x, 0, exitTarget.position.z)) < targetMinDist)
            {
                
                Destroy(gameObject);
            }
        }
    }
}
