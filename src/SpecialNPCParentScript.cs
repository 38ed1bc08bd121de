/*
 * Holds shared navigation, animation and target state for special NPCs. SetTarget records the
 * target, computer and exit. The virtual Exit and Kabur both turn the collider and agent back on
 * and mark the state Exit.
 */
using UnityEngine;
using UnityEngine.AI;

public class SpecialNPCParentScript : MonoBehaviour
{
    [HideInInspector] public CustomerState state;
    [HideInInspector] public NavMeshAgent nmAgent;
    [HideInInspector] public Animator anim;
    [HideInInspector] public Collider coll;
    [HideInInspector] public Transform target;
    public float targetMinDist = 1.5f;
    [HideInInspector] public ComputerSetScript pc;
    [HideInInspector] public Transform exitTarget;

    public float kaburMoveSpeed;

    void Start()
    {
    }

    void Update()
    {

    }

    public void SetTarget(Transform target, ComputerSetScript pc, Transform exitTarget)
    {
        this.target = target;
        this.pc = pc;
        this.exitTarget = exitTarget;
    }
    public virtual void Exit()
    {
        coll.enabled = true;
        nmAgent.enabled = true;
        state = CustomerState.Exit;
        anim.SetFloat("Speed", 0);
    }
    /// <summary>
    /// Differs from Exit only by applying kaburMoveSpeed to the agent and setting the animator
    /// Speed to 1 rather than 0.
    /// </summary>
    public virtual void Kabur() {
        coll.enabled = true;
        nmAgent.speed = kaburMoveSpeed;
        nmAgent.enabled = true;
        state = CustomerState.Exit;
        anim.SetFloat("Speed", 1);
    }
}
