/*
 * Moves a NavMeshAgent NPC through a cycle of TeknisiInternetState values: Standby at mangkalPos,
 * WalkToRouter, Fixing at routerPos, and Exit back to mangkalPos. CallTeknisi is subscribed to
 * InternetManager's OnCallNPC in Start, and each call starts a cycle. The State setter applies the
 * agent, animator and audio changes for each state. Update polls the distance and the fixing timer
 * to advance the state, and a finished fix sets GameManager's IsInternetMati to false.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class InternetNPCScript : MonoBehaviour
{
    TeknisiInternetState _state;
    public TeknisiInternetState State
    {
        get => _state;
        set
        {
            // State changes should go through this setter, since it turns the agent on or off and
            // resets timer; writing _state directly would skip those steps.
            _state = value;

            if (_state == TeknisiInternetState.Fixing)
            {
                timer = 0;
                // The agent is off while fixing so it does not fight the LeanTween move onto
                // routerPos.
                nmAgent.enabled = false;
                
                anim.SetBool("fixing", true);
                audio.Play();
            }
            else
            {
                anim.SetBool("fixing", false);
            }

            if (_state == TeknisiInternetState.Standby)
            {
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
            }
            else if (_state == TeknisiInternetState.WalkToRouter)
            {
                nmAgent.enabled = true;
            }
            else if (_state == TeknisiInternetState.Exit)
            {
                nmAgent.enabled = true;
                // Exit walks at speed 1 with the 0.5 animation blend, whatever speed CallTeknisi
                // was given.
                nmAgent.speed = 1;
                anim.SetFloat("speed", 0.5f);
            }
        }
    }

    NavMeshAgent nmAgent;
    Animator anim;
    AudioSource audio;
    public Transform routerPos, mangkalPos;
    public float targetMinDist;
    public float tweenToPosDur;
    const float FIXING_DURATION = 3;
    float timer = 0;

    void Start()
    {
        SceneInstance<InternetManager>.Instance.OnCallNPC.AddListener(CallTeknisi);

        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        audio = GetComponent<AudioSource>();

        // State is assigned only after the components are fetched, because the setter uses
        // nmAgent, anim and audio.
        State = TeknisiInternetState.Standby;
        transform.position = mangkalPos.position;
        transform.rotation = mangkalPos.rotation;
    }

    void Update()
    {
        if(State == TeknisiInternetState.WalkToRouter)
        {
            nmAgent.SetDestination(routerPos.position);
            
            // Distance is measured on XZ only, so a height difference between the NPC and the
            // router does not block arrival. Once within targetMinDist, tweens ease the position
            // and rotation onto routerPos over tweenToPosDur.
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), 
                new Vector3(routerPos.position.x, 0, routerPos.position.z)) < targetMinDist)
            {
                State = TeknisiInternetState.Fixing;

                LeanTween.move(gameObject, routerPos.position, tweenToPosDur).setEaseInOutSine();
                LeanTween.rotate(gameObject, routerPos.rotation.eulerAngles, tweenToPosDur).setEaseInOutSine();
            }
        }
        else if (State == TeknisiInternetState.Fixing)
        {
            // timer is zeroed by the setter on entering Fixing, so every fix lasts
            // FIXING_DURATION, 3 s of scaled time.
            timer += Time.deltaTime;
            if(timer >= FIXING_DURATION)
            {
                SceneInstance<GameManager>.Instance.IsInternetMati = false;
                
                State = TeknisiInternetState.Exit;
            }
        }
        else if(State == TeknisiInternetState.Exit)
        {
            nmAgent.SetDestination(mangkalPos.position);
            
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), 
                new Vector3(mangkalPos.position.x, 0, mangkalPos.position.z)) < targetMinDist)
            {
                State = TeknisiInternetState.Standby;

                LeanTween.move(gameObject, mangkalPos.position, tweenToPosDur).setEaseInOutSine();
                LeanTween.rotate(gameObject, mangkalPos.rotation.eulerAngles, tweenToPosDur).setEaseInOutSine();
            }
        }
    }

    public void CallTeknisi(float speed)
    {
        // A speed of 0 skips walking: the NPC is placed at routerPos and starts fixing at once.
        if (speed == 0)
        {
            transform.position = routerPos.position;
            transform.rotation = routerPos.rotation;

            State = TeknisiInternetState.Fixing;
        }
        else
        {
            nmAgent.speed = speed;

            State = TeknisiInternetState.WalkToRouter;

            // The animation speed comes from an exact float match against InternetManager's two
            // price constants; any other speed leaves the previous animator value.
            if (speed == InternetManager.SPEED_NPC_PRICE_FAST)
            {
                anim.SetFloat("speed", 1);
            }else if(speed == InternetManager.SPEED_NPC_PRICE_SLOW)
            {
                anim.SetFloat("speed", 0.5f);
            }
        }
    }
}
