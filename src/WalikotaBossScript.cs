/*
 * Runs a boss fight as a state machine: the boss chases the player and swings when close. It
 * periodically walks to a random defend point to regenerate, and a Disco-flagged object can knock
 * it into a dance while it defends. Update drives the transitions with one shared timer, and the
 * State setter applies each state's agent, damage and animation changes. Animation events charge
 * the player and end the swing, and HealthController's OnDead ends the fight through Dead.
 */
using UnityEngine;
using System;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Events;

public class MayorBossScript : MonoBehaviour
{
    MayorBossState _state;
    /// <summary>
    /// Changes must go through this setter. canTakeDmg is set only on WalkToPlayer, WalkToDefend
    /// and Dance, so HittingPlayer keeps true from the chase and Defend keeps false from the walk
    /// before it.
    /// </summary>
    public MayorBossState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            if (_state == MayorBossState.WalkToPlayer)
            {
                nmAgent.enabled = true;
                hc.canTakeDmg = true;
            }
            else if (_state == MayorBossState.HittingPlayer)
            {
                nmAgent.enabled = false;
                anim.SetTrigger("hit");
                // Picks index 0 or 1 of the thresholds filled in Start, choosing between two hit
                // blend-tree values at random.
                anim.SetFloat("hitting", hitAnimBlendTreeTresh[UnityEngine.Random.Range(0, hitAnimBlendTreeTresh.Length)]);
            }
            else if (_state == MayorBossState.WalkToDefend)
            {
                nmAgent.enabled = true;
                hc.canTakeDmg = false;                
            }
            else if (_state == MayorBossState.Defend)
            {
                nmAgent.enabled = false;
                anim.SetBool("defend", true);
                
            }
            else if (_state == MayorBossState.Dance)
            {
                nmAgent.enabled = false;
                anim.SetBool("dance", true);
                hc.canTakeDmg = true;
                audio.clip = danceSfx;
                audio.Play();
            }
            else if (_state == MayorBossState.Dead)
            {
                nmAgent.enabled = false;
            }
        }
    }
    NavMeshAgent nmAgent;
    Animator anim;
    HealthController hc;
    AudioSource audio;

    public Transform target;

    [Header("Dmg From Player")]
    public float dmgFromPlayer;
    public float dmgFromPlayerMobile;
    public Image healthBar;

    [Header("Hit Player")]
    public float distToStartHitPlayer;
    public float distToStartHitPlayerMobile;
    public float distToHitPlayer;
    public float distToHitPlayerMobile;
    public float hitMoneyCostFixed;
    public float hitMoneyCostFixedMobile;
    public float hitMoneyAdditionalCostPercent;
    public float hitMoneyAdditionalCostPercentMobile;
    float[] hitAnimBlendTreeTresh;
    /// <summary>
    /// Player money snapshot taken in OnEnable; hit costs are based on it, not on current money.
    /// </summary>
    float currentPlayerMoney;

    [Header("Di tempat duit nya masukin %money% ya")]
    public string popUpTextEn;
    public string popUpTextId;

    [Header("Defend")]
    public float timeToDefend;
    public float timeToDefendMobile;
    public float healthRegenWhileDefendPerSec;
    public float healthRegenWhileDefendPerSecMobile;
    public float defendDur;
    public float defendDurMobile;
    public BossDefendPos[] defendPos;
    BossDefendPos targetedDefendPos;
    public float tweenToPosDur;
    public float targetPosMinDist;
    public GameObject defendParticle;

    [Header("Dance")]
    public float danceDuration;
    public float danceDurationMobile;
    public GameObject danceBombPrefab;
    public AudioClip danceSfx;

    /// <summary>
    /// Shared across states and reset at each timed transition.
    /// </summary>
    float timer;

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        // Integer Range excludes the upper bound, giving a priority from 0 to 99.
        nmAgent.avoidancePriority = UnityEngine.Random.Range(0, 100);
        anim = GetComponent<Animator>();
        hc = GetComponent<HealthController>();
        hc.OnDead.AddListener(() => { Dead(); });
        audio = GetComponent<AudioSource>();
        defendParticle.SetActive(false);
    }

    void Start()
    {
        if (target == null) {
            target = SceneInstance<GameManager>.Instance.PlayerScript.transform;
        }
        hitAnimBlendTreeTresh = new float[] { 0, 1 };
    }

    
    void Update()
    {
        // Travel to the defend point is not timed, but time spent swinging still counts toward
        // timeToDefend.
        if (State != MayorBossState.WalkToDefend)
        {
            timer += Time.deltaTime;
        }
        if (State == MayorBossState.WalkToPlayer)
        {
            nmAgent.SetDestination(target.position);
            // Checked before the reach test, so once timeToDefend is reached the boss retreats
            // even if the player is in reach. The reach test, like the other distance checks, puts
            // both points at height 1, so only the horizontal gap counts.
            if (timer >= timeToDefend)
            {
                timer = 0;
                targetedDefendPos = defendPos[UnityEngine.Random.Range(0, defendPos.Length)];
                State = MayorBossState.WalkToDefend;
            }
            else if (Vector3.Distance(new Vector3(transform.position.x, 1, transform.position.z), new Vector3(target.position.x, 1, target.position.z)) <= distToStartHitPlayer)
            {
                State = MayorBossState.HittingPlayer;
            }
        }
        else if (State == MayorBossState.HittingPlayer)
        {
            transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
        }
        else if (State == MayorBossState.WalkToDefend)
        {
            nmAgent.SetDestination(targetedDefendPos.defendPos.position);
            // On arrival the timer is zeroed again so defendDur counts from here; the tweens move
            // the boss onto the exact position and facing.
            if (Vector3.Distance(new Vector3(transform.position.x, 1, transform.position.z), new Vector3(targetedDefendPos.defendPos.position.x, 1, targetedDefendPos.defendPos.position.z)) <= targetPosMinDist)
            {
                timer = 0;
                State = MayorBossState.Defend;
                defendParticle.SetActive(true);
                SpawnDanceBomb();
                LeanTween.move(gameObject, targetedDefendPos.defendPos.position, tweenToPosDur).setEaseInOutSine();
                LeanTween.rotate(gameObject, targetedDefendPos.defendPos.rotation.eulerAngles, tweenToPosDur).setEaseInOutSine();
            }
        }
        else if (State == MayorBossState.Defend)
        {
            // Regeneration is per second: 5 per second over a defendDur of 4 restores about 20
            // health.
            hc.IncreaseHealth(healthRegenWhileDefendPerSec * Time.deltaTime);
            healthBar.fillAmount = hc.Health / hc.maxHealth;
            if (timer >= defendDur)
            {
                timer = 0;
                State = MayorBossState.WalkToPlayer;
                anim.SetBool("defend", false);
                foreach (var item in defendParticle.GetComponentsInChildren<ParticleSystem>())
                {
                    item.Stop();
                }
            }
        }
        else if (State == MayorBossState.Dance)
        {
            // Dance ends on its own timer, which also clears the dance animator bool.
            if (timer >= danceDuration) {
                timer = 0;
                State = MayorBossState.WalkToPlayer;
                anim.SetBool("dance", false);
            }
        }
    }

    /// <summary>
    /// Applies a fixed dmgFromPlayer per call and refreshes the bar from the controller's resulting
    /// health.
    /// </summary>
    public void DitonjokPlayer()
    {
        hc.ReduceHealth(dmgFromPlayer);
        healthBar.fillAmount = hc.Health / hc.maxHealth;
    }

    private void OnEnable()
    {
        if (SceneInstance<GameManager>.Instance != null) {
            currentPlayerMoney = SceneInstance<GameManager>.Instance.Money;
        }
    }
    public void HitPlayerAnimEvent()
    {
        // Uses distToHitPlayer at the moment the animation event fires, so a player who moves out
        // during the swing is not charged.
        if (Vector3.Distance(new Vector3(transform.position.x, 1, transform.position.z), new Vector3(target.position.x, 1, target.position.z)) <= distToHitPlayer)
        {
            // With a snapshot of 1000, a fixed cost of 50 and 10 percent, the cost is 50 + 100 =
            // 150. Abs keeps the percentage part positive if the snapshot is negative.
            float moneyCost = hitMoneyCostFixed + Mathf.Abs(currentPlayerMoney * hitMoneyAdditionalCostPercent / 100f);
            SceneInstance<GameManager>.Instance.Money -= moneyCost;
            // %money% in both language strings is replaced with the formatted cost.
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(new string[] { popUpTextEn.Replace("%money%", TextFormat.CurrencyDigit(moneyCost)), popUpTextId.Replace("%money%", TextFormat.CurrencyDigit(moneyCost)) }, 
                -1, new UnityEngine.Color32(241, 56, 20, 255));
            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
    }
    /// <summary>
    /// Called from the hit animation's end event; without it the boss stays in HittingPlayer. A boss
    /// killed during the hit stays dead.
    /// </summary>
    public void FinishHitAnimEvent() {
        if (State != MayorBossState.Dead)
            State = MayorBossState.WalkToPlayer;
    }
    void SpawnDanceBomb()
    {
        // Uses the prefab's own rotation, not the defend point's.
        Instantiate(danceBombPrefab, targetedDefendPos.danceBombPos.position, danceBombPrefab.transform.rotation);
    }
    /// <summary>
    /// StoryManager is told before the state changes; Dead stops the agent and no Update branch
    /// handles it, so the boss goes still.
    /// </summary>
    void Dead() {
        SceneInstance<StoryManager>.Instance.BossDies();
        State = MayorBossState.Dead;
    }

    /// <summary>
    /// Called only from OnTriggerEnter while defending; it leaves Defend ahead of the defendDur
    /// timeout and stops the defend particles.
    /// </summary>
    void Dance() {
        State = MayorBossState.Dance;
        timer = 0;
        anim.SetBool("defend", false);
        foreach (var item in defendParticle.GetComponentsInChildren<ParticleSystem>())
        {
            item.Stop();
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        EntityEnumFlag flag = other.GetComponentInParent<EntityEnumFlag>();
        // GetComponentInParent also finds a flag on a parent of the collider, and the flagged
        // object is destroyed after use.
        if (flag && flag.EntityEnum.HasFlag(EntityEnum.Disco) && State == MayorBossState.Defend)
        {
            Dance();
            Destroy(flag.gameObject);
        }
    }
}

/// <summary>
/// Pairs the spot the boss walks to when defending with the spot where its dance bomb spawns;
/// Serializable so defendPos can be filled in the Inspector.
/// </summary>
[Serializable]
public class BossDefendPos
{
    public Transform defendPos;
    public Transform danceBombPos;
}
