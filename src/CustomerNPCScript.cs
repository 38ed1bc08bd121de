/*
 * Moves one customer through its visit. A NavMeshAgent walks it to its chair target, where it
 * sits, plays a sit sound and starts billing on its PC with a randomly picked billing duration.
 * Once the state becomes Exit, the same steering heads for exitTarget. On arrival the spawner's
 * sultan or SMP counter is lowered and the object is destroyed. The Kabur overloads and Exit stop
 * the sit animation and hide the reaction canvas after its activeDuration. The two-argument Kabur
 * also stores the billing data that DitonjokPasKabur later charges once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
public enum CustomerState { WalkToPC, OnPC, Exit, Berantem}

public class CustomerNPCScript : SpecialNPCParentScript
{


    public CustomerReactionCanvasScript reactionCanvas;
    public float percentageChanceKabur = 25;
    public GameObject particleEffectMarah;
    /// <summary>
    /// Filled in Start from every ParticleSystem under particleEffectMarah; stays empty when that
    /// object is not set.
    /// </summary>
    List<ParticleSystem> marahParticles = new List<ParticleSystem>();

    private bool isAngry;
    /// <summary>
    /// Set by the first DitonjokPasKabur call, so the stored billing is paid at most once however
    /// often the customer is punched.
    /// </summary>
    private bool isPunched;

    /// <summary>
    /// Billing data saved by Kabur(float, float) and handed to PayBilling when the fleeing customer
    /// is punched.
    /// </summary>
    private float billingDur;
    private float bonus; 
    public bool IsAngry
    {
        get => isAngry;
        set => isAngry = value;
    }

    [Space]
    public bool isSultan;
    [Space]
    public bool isBocahSMP;
    [Header("Audio")]
    public AudioClip[] sitSounds;

    private AudioSource sfx;


    void Awake()
    {
        coll = GetComponent<Collider>();
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }


    // Start is called before the first frame update
    void Start()
    {
        state = CustomerState.WalkToPC;
        nmAgent.avoidancePriority = Random.Range(0, 100);

        reactionCanvas.gameObject.SetActive(false);

        if(particleEffectMarah != null)
        {
            marahParticles.AddRange(particleEffectMarah.GetComponentsInChildren<ParticleSystem>());
            // Stops the particles so the customer starts calm; SetAngry(false) only calls Stop and
            // leaves their GameObjects active.
            SetAngry(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(state == CustomerState.Exit)
        {
            if (nmAgent.isOnNavMesh)
            {
                if (nmAgent.destination != null)
                {
                    if (exitTarget != null)
                        nmAgent.SetDestination(exitTarget.transform.position);
                }
            }

            // Arrival is tested on the XZ plane only, since both points get y = 0. The decrement
            // keeps the spawner's per-type caps in step, so a leaving sultan frees one of the
            // sultanMaxSpawnLimit slots.
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(exitTarget.position.x, 0, exitTarget.position.z)) < targetMinDist)
            {
                if (isSultan)
                {
                    SceneInstance<GameManager>.Instance.customerSpawner.currSultanSpawned--;
                }
                else if (isBocahSMP)
                {
                    SceneInstance<GameManager>.Instance.customerSpawner.currBocahSMPSpawned--;
                }
                Destroy(gameObject);
            }
        } 


        if (target)
        {
            if(state == CustomerState.WalkToPC)
            {
                if (nmAgent.isOnNavMesh)
                {
                    if (nmAgent.destination != null)
                    {
                        if (target != null)
                            nmAgent.SetDestination(target.transform.position);
                    }
                }

                if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(target.position.x, 0, target.position.z)) < targetMinDist)
                {
                    // The agent is switched off before the transform is written so it no longer
                    // drives the position, letting the customer snap to the seat's exact position
                    // and rotation; the collider is turned off as it sits.
                    coll.enabled = false;
                    nmAgent.enabled = false;
                    transform.position = target.position;
                    transform.rotation = target.rotation;
                    state = CustomerState.OnPC;
                    anim.SetBool("Sit", true);

                    PlaySFX();

                    // Random.Range with int bounds excludes the upper bound, so any Billings entry
                    // from 0 to Length - 1 can supply the BillingDuration passed to the PC.
                    pc.CallBilling(SceneInstance<GameManager>.Instance.Billings[Random.Range(0, SceneInstance<GameManager>.Instance.Billings.Length)].BillingDuration);
                }
            }
            
        }

        
    }

    public void PlaySFX()
    {
        // An empty sitSounds array makes this a no-op.
        if(sitSounds.Length > 0)
        {
            sfx.clip = sitSounds[Random.Range(0, sitSounds.Length)];
            sfx.Play();
        }
    }

    public void SetReactionBayar(float jumlah)
    {
        reactionCanvas.gameObject.SetActive(true);
        reactionCanvas.SetBayar(jumlah);
    }

    public void SetAngry(bool isAngry)
    {
        IsAngry = isAngry;

        if(particleEffectMarah != null)
        {
            // Becoming angry re-activates each particle object; calming only stops the systems, so
            // their objects stay active.
            if (isAngry)
            {
                foreach(var p in marahParticles)
                    p.gameObject.SetActive(true);
            } else
            {
                foreach (var p in marahParticles)
                    p.Stop();
            }
        }
    }

    public override void Kabur()
    {
        base.Kabur();
        anim.SetBool("Sit", false);
        if(reactionCanvas.gameObject.activeSelf)
            LeanTween.delayedCall(reactionCanvas.gameObject, reactionCanvas.activeDuration, () => reactionCanvas.gameObject.SetActive(false));
    }

    public void Kabur(float billingDuration, float bonus)
    {
        Kabur();
        billingDur = billingDuration;
        this.bonus = bonus;
        // Marks the customer as fleeing by switching its layer to InteractableNPC and its tag to
        // CustomerKabur.
        gameObject.layer = LayerMask.NameToLayer("InteractableNPC");
        tag = "CustomerKabur";

    }

    public void DitonjokPasKabur()
    {
        if(!isPunched)
        {
            isPunched = true;
            // Charges with the values stored by the two-argument Kabur. If that overload has not
            // run, both billingDur and bonus are still zero.
            float price = SceneInstance<GameManager>.Instance.PayBilling( billingDur, bonus, IsAngry, false);
            SetReactionBayar(price);
            // Cancelling any pending hide first keeps the amount on screen for a full
            // activeDuration, instead of the leftover time of the tween scheduled by Kabur.
            LeanTween.cancel(reactionCanvas.gameObject);
            LeanTween.delayedCall(reactionCanvas.gameObject, reactionCanvas.activeDuration, () => reactionCanvas.gameObject.SetActive(false));

        }
    }

    public override void Exit()
    {
        base.Exit();
        anim.SetBool("Sit", false);
        if (reactionCanvas.gameObject.activeSelf)
            LeanTween.delayedCall(reactionCanvas.gameObject, reactionCanvas.activeDuration, () => reactionCanvas.gameObject.SetActive(false));
    }

    private void OnDestroy()
    {
        // Cancels tweens keyed to this object so none runs after it is destroyed.
        LeanTween.cancel(gameObject);
    }
}
