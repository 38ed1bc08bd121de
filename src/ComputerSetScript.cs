/*
 * Turns a desk into a rentable PC. Trigger events collect chair, monitor, keyboard, tower and
 * mouse objects, and once the desk holds at least one of each it registers itself in
 * GameManager.computers and BillingManager and joins the PCState cycle. The State setter is the
 * hub: it syncs the billing entry at this desk's index, swaps monitor wallpapers, clears the bonus
 * and restarts the shared timer. Update moves the desk from Standby (a customer is spawned after a
 * wait) through CallBilling, AcceptBilling and InUse to payment or a runaway, and it times the
 * kids who watch or fight. FixedUpdate watches the first chair's Rigidbody, clearing the occupants
 * when the chair is shoved and dropping the chair when it lies tipped over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComputerSetScript : MonoBehaviour
{
    [Header("State")]
    private PCState _state;

    public PCState State
    {
        get { return _state; }
        set
        {
            _state = value;

            // Billing is synced only when BillingManager's list and GameManager.computers have the
            // same length, because this desk's index in computers is used as the billing index.
            // NotReady is never pushed to billing.
            if (_state != PCState.NotReady && SceneInstance<BillingManager>.Instance.ListBillingPC.Count == SceneInstance<GameManager>.Instance.computers.Count)
            {
                var computerIdx = SceneInstance<GameManager>.Instance.computers.IndexOf(this);
                if (computerIdx >= 0)
                {
                    SceneInstance<BillingManager>.Instance.SetBillingState(computerIdx, _state);
                }
            }

            // Each return to Standby draws a fresh wait before the next customer is spawned.
            if(_state == PCState.Standby)
            {
                callCustomerDur = SceneInstance<GameManager>.Instance.GetCustomerCallDur();
            }
            // Reserved leaves the screen as it was. The three idle states show the off wallpaper
            // and drop the bonus that HitungBonus computed.
            if(_state == PCState.NotReady || _state == PCState.Standby || _state == PCState.MatiListrik)
            {
                SetMonitorScreen(new Sprite[] { SceneInstance<GameManager>.Instance.offWallpaper });
                ResetBonus();
            }
            else if(State == PCState.WaitBilling)
            {
                SetMonitorScreen(new Sprite[] { SceneInstance<GameManager>.Instance.waitBillingWallpaper });
            }
            else if (State == PCState.InUse)
            {
                // Passes the whole inUseWallpaper array, so the monitors cycle through it instead
                // of showing one image.
                SetMonitorScreen(SceneInstance<GameManager>.Instance.inUseWallpaper);
            }
            // Every assignment, even of the same state, restarts both timers. Standby waits and
            // sessions are therefore measured from the moment the state was set.
            timer = 0;
            timerBerantem = 0;
        }
    }
    /// <summary>
    /// Rigidbody of chair[0], polled in FixedUpdate. OnTriggerEnter and RemoveChair keep it in step
    /// with the chair list.
    /// </summary>
    private Rigidbody firstChairRB;

    [Header("PC Objects")]
    private List<Transform> chair = new List<Transform>();
    private List<Transform> monitor = new List<Transform>();
    private List<Transform> keyboard = new List<Transform>();
    private List<Transform> tower = new List<Transform>();
    private List<Transform> mouse = new List<Transform>();

    /// <summary>
    /// Per-category bonuses, filled by HitungBonus and zeroed by ResetBonus. totalBonus is the
    /// value passed to billing, payment and Kabur.
    /// </summary>
    private float bonusMeja;
    private float bonusKursi;
    private float bonusMonitor;
    private float bonusKeyboard;
    private float bonusTower;
    private float bonusMouse;
    private float totalBonus;

    /// <summary>
    /// Counts up in Standby toward callCustomerDur and in InUse toward billingDuration. It is reset
    /// on every State assignment.
    /// </summary>
    [HideInInspector] public float timer;
    private float callCustomerDur;
    /// <summary>
    /// Anchors taken by name from children of chair[0]. All are null when the set has no chair.
    /// </summary>
    private Transform npcSittingPos;
    private Transform npcSMPSittingPos;
    private Transform bocahPos1;
    private Transform bocahPos2;
    [HideInInspector] public CustomerNPCScript customer;
    /// <summary>
    /// Seconds a lone kid has watched the session, compared in Update with delayDitontonSampeMarah.
    /// </summary>
    private float timerMarahDitonton = 0;
    [HideInInspector] public BocahNPCScript bocah1 = null;
    [HideInInspector] public BocahNPCScript bocah2 = null;
    private float timerBerantem = 0;
    /// <summary>
    /// Session length set by CallBilling and compared with timer while InUse.
    /// </summary>
    [HideInInspector] public float billingDuration;

    [Header("Canvas")]
    public GameObject canvas;
    private RectTransform rectCanvas;
    private Transform mainCam;
    public Transform canvasLowPos;
    public Transform canvasHighPos;

    [Header("Canvas Number")]
    public GameObject[] tableNumCanvas;
    public TextMeshProUGUI[] tableNumText;

    [Header("Particles")]
    public GameObject berantemEffectPrefab;
    private Transform berantemParticles;

    [Header("Images")]
    public Image chairImg;
    public Image towerImg;
    public Image monitorImg;
    public Image keyboardImg;
    public Image mouseImg;

    /// <summary>
    /// True while this desk is registered in GameManager.computers and BillingManager.
    /// </summary>
    private bool IsMade;

    private void Awake()
    {
        rectCanvas = canvas.GetComponent<RectTransform>();
    }

    private void Start()
    {
        mainCam = Camera.main.transform;
    }

    private void Update()
    {
        if (canvas.activeSelf)
        {
            // Looks at the point mirrored through the canvas, away from the camera, so the
            // canvas's forward axis points away from the viewer and its UI reads the right way
            // round. With the canvas at (0,0,0) and the camera at (0,0,-10), the target is
            // (0,0,10).
            canvas.transform.LookAt(2 * canvas.transform.position - mainCam.position);
        }

        // The watching timer starts over once the watching child has left the desk.
        if (bocah1 == null)
            timerMarahDitonton = 0;

        // The customer wait only advances while the warnet is open. Setting Reserved zeroes timer
        // and leaves Standby, so the spawn fires once.
        if (State == PCState.Standby && SceneInstance<GameManager>.Instance.IsWarnetOpen)
        {
            timer += Time.deltaTime;
            if (timer >= callCustomerDur)
            {
                customer = SceneInstance<GameManager>.Instance.customerSpawner.SpawnCustomer(npcSittingPos, npcSMPSittingPos, this).GetComponent<CustomerNPCScript>();
                State = PCState.Reserved;
            }
        }
        else if (State == PCState.InUse)
        {
            timer += Time.deltaTime;
            if (timer >= billingDuration)
            {
                if (!customer.isSultan)
                {
                    // Integer Random.Range excludes the max, so the roll runs 1..99. A
                    // percentageChanceKabur of 10 lets rolls 1..9 run off, which is 9 of 99.
                    // Sultan customers skip the roll and always pay.
                    var kaburRoll = UnityEngine.Random.Range(1, 100);
                    if (kaburRoll < customer.percentageChanceKabur)
                    {
                        customer.Kabur(billingDuration, totalBonus);
                    }
                    else
                    {
                        CustomerBayar();
                    }
                }
                else
                {
                    CustomerBayar();
                }

                // Standby also turns the screens off, clears the bonus and starts the wait for the
                // next customer.
                State = PCState.Standby;
                customer = null;

                // The kids go as the customer has: a fight still on ends with them.
                UsirCustomerBocah();
            }
            // A single watching child slowly angers the customer; the timer is reset only when the
            // child leaves the desk.
            if (bocah1 != null && bocah2 == null)
            {
                if (bocah1.state == CustomerState.OnPC)
                {
                    timerMarahDitonton += Time.deltaTime;
                    // Once the delay has passed, SetAngry(true) is called again on every frame
                    // until the kid leaves.
                    if (timerMarahDitonton >= SceneInstance<GameManager>.Instance.delayDitontonSampeMarah)
                    {
                        customer.SetAngry(true);
                    }
                }
            }
            // The fight timer advances only while both kids are seated and watching.
            if (bocah1 != null && bocah2 != null)
            {
                if (bocah1.state == CustomerState.OnPC && bocah2.state == CustomerState.OnPC)
                {
                    timerBerantem += Time.deltaTime;
                    if (timerBerantem >= SceneInstance<GameManager>.Instance.delayBocahBerantem)
                    {
                        bocah1.Berantem(bocah2.transform);
                        bocah2.Berantem(bocah1.transform);
                        SceneInstance<GameManager>.Instance.BocahBerantem(this);
                        // The particles spawn halfway between the two kid anchors: pos1 (0,0,0)
                        // and pos2 (2,0,0) give (1,0,0). The transform is kept so SelesaiBerantem
                        // can stop the effect.
                        berantemParticles = Instantiate(berantemEffectPrefab, bocahPos1.position + (bocahPos2.position - bocahPos1.position) / 2, berantemEffectPrefab.transform.rotation).transform;
                    }
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (firstChairRB != null)
        {
            // Comparing squared values avoids a square root. A threshold of 2 means any speed
            // above 2, that is sqrMagnitude above 4.
            if (firstChairRB.velocity.sqrMagnitude > SceneInstance<GameManager>.Instance.chairVelocityThreshold * SceneInstance<GameManager>.Instance.chairVelocityThreshold)
            {
                // A shove clears the occupants only during WaitBilling or InUse. In the other
                // states this branch does nothing.
                if (State == PCState.WaitBilling || State == PCState.InUse)
                {
                    UsirCustomerBocah();
                    // A blackout, or a fight going on anywhere, puts the desk in MatiListrik
                    // instead of Standby.
                    if(!SceneInstance<GameManager>.Instance.IsMatiLampu && !SceneInstance<GameManager>.Instance.IsLagiBerantem)
                    {
                        State = PCState.Standby;
                    }
                    else
                    {
                        State = PCState.MatiListrik;
                    }
                }
            }
            else if (firstChairRB.velocity.sqrMagnitude == 0 && firstChairRB.transform.up.y < SceneInstance<GameManager>.Instance.chairMiringThreshold)
            {
                RemoveChair(firstChairRB.transform);
            }
        }
    }

    private void CustomerBayar()
    {
        // The compensation returned by PayBilling drives the customer's reaction. The caller
        // clears customer afterwards.
        var compensation = SceneInstance<GameManager>.Instance.PayBilling(billingDuration, totalBonus, customer.IsAngry, customer.isSultan);
        customer.SetReactionBayar(compensation);
        customer.Exit();
    }

    /// <summary>
    /// Needs a customer at the desk and at least one of each part, because HitungBonus takes Max
    /// over every part list.
    /// </summary>
    public void CallBilling(float duration)
    {
        // The bonus must be computed before the proposal is sent, since the proposal carries
        // totalBonus.
        HitungBonus();
        billingDuration = duration;
        var computerIdx = SceneInstance<GameManager>.Instance.computers.IndexOf(this);
        SceneInstance<BillingManager>.Instance.SetBillingProposal(computerIdx, billingDuration, totalBonus, customer.isSultan);
        State = PCState.WaitBilling;
    }

    public void AcceptBilling()
    {
        // Ignored unless a proposal is pending, so a late or repeated accept cannot restart a
        // session.
        if (State == PCState.WaitBilling)
        {
            State = PCState.InUse;
            // The roll runs 1..99. With nonton 20 and berantem 10, rolls 1..20 bring one watching
            // kid, 21..30 bring two kids who can later fight, and 31..99 bring none. At night
            // neither branch fires.
            var spawnBocahRoll = UnityEngine.Random.Range(1, 100);
            if (spawnBocahRoll <= SceneInstance<GameManager>.Instance.percentageChanceSpawnBocahNonton && !SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
            {
                // A single kid needs one free slot under the spawn limit.
                if (SceneInstance<GameManager>.Instance.customerSpawner.currBocahSDSpawned < SceneInstance<GameManager>.Instance.customerSpawner.bocahSDMaxSpawnLimit)
                {
                    bocah1 = SceneInstance<GameManager>.Instance.customerSpawner.SpawnBocahNonton(UnityEngine.Random.Range(0, 2) == 1 ? bocahPos1 : bocahPos2, this).GetComponent<BocahNPCScript>();
                }
            }
            else if (spawnBocahRoll > SceneInstance<GameManager>.Instance.percentageChanceSpawnBocahNonton &&
              spawnBocahRoll <= SceneInstance<GameManager>.Instance.percentageChanceSpawnBocahBerantem + SceneInstance<GameManager>.Instance.percentageChanceSpawnBocahNonton &&
              !SceneInstance<GameManager>.Instance.dayNightManager.IsNight &&
              SceneInstance<GameManager>.Instance.customerSpawner.currBocahSDSpawned < SceneInstance<GameManager>.Instance.customerSpawner.bocahSDMaxSpawnLimit - 1)
            {
                // The pair needs two free slots, hence the limit minus one. The first kid always
                // takes bocahPos1 and the second bocahPos2.
                bocah1 = SceneInstance<GameManager>.Instance.customerSpawner.SpawnBocahNonton(bocahPos1, this).GetComponent<BocahNPCScript>();
                // The second child arrives one second later, if the session still runs.
                LeanTween.delayedCall(1, () =>
                {
                    if (State == PCState.InUse)
                        bocah2 = SceneInstance<GameManager>.Instance.customerSpawner.SpawnBocahNonton(bocahPos2, this).GetComponent<BocahNPCScript>();
                });
            }

            if (customer.isBocahSMP && !SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
            {
                // Unlike the child roll, this one spans 0..99 and uses <, so a chance of 0 never
                // fires and 100 always does.
                var spawnGuruRoll = UnityEngine.Random.Range(0, 100);
                if (spawnGuruRoll < SceneInstance<GameManager>.Instance.guruSpawnShance)
                {
                    SceneInstance<GameManager>.Instance.customerSpawner.SpawnGuru(customer.transform, this);
                }
            }

            // An internet outage makes the customer angry from the start of the session.
            if (SceneInstance<GameManager>.Instance.IsInternetMati)
            {
                customer.SetAngry(true);
            }
        }
    }

    /// <summary>
    /// Declining the proposal returns the desk to Standby (screens off, bonus cleared) and sends
    /// the customer and any kids away.
    /// </summary>
    public void RejectBilling()
    {
        State = PCState.Standby;
        UsirCustomerBocah();
    }

    /// <summary>
    /// Can be called in any state: each slot is null-checked, told to Exit and cleared, so a second
    /// call finds nothing. SelesaiBerantem already clears both kid slots, so the Exit calls below
    /// skip them after a fight.
    /// </summary>
    public void UsirCustomerBocah()
    {
        // A fight still on ends as the kids are sent away.
        if (bocah1 != null && bocah2 != null && bocah1.state == CustomerState.Berantem)
            SelesaiBerantem();

        if (customer != null)
        {
            customer.Exit();
            customer = null;
        }

        if (bocah1 != null)
        {
            bocah1.Exit();
            bocah1 = null;
        }

        if (bocah2 != null)
        {
            bocah2.Exit();
            bocah2 = null;
        }
    }

    /// <summary>
    /// Returns true only when bocah is this desk's customer, which then runs off and frees the desk
    /// to Standby. Any kids are sent away either way.
    /// </summary>
    public bool BocahSMPKabur(GameObject bocah)
    {
        bool result = false;
        if (customer != null)
        {
            if (customer.gameObject == bocah)
            {
                customer.Kabur();
                State = PCState.Standby;
                customer = null;
                result = true;
            }
        }

        if (bocah1 != null)
        {
            bocah1.Exit();
            bocah1 = null;
        }

        if (bocah2 != null)
        {
            bocah2.Exit();
            bocah2 = null;
        }

        return result;
    }

    private void HitungBonus()
    {
        // The desk's own bonus comes from the shop item on the parent transform.
        bonusMeja = transform.parent.GetComponent<PickablesScript>().Shopitem.Bonus;

        // Only the best chair, tower, keyboard and mouse count; extra copies add nothing. Max
        // throws on an empty list, so each list must hold a part.
        bonusKursi = chair.Max(b => b.GetComponent<PickablesScript>().Shopitem.Bonus);
        bonusTower = tower.Max(b => b.GetComponent<PickablesScript>().Shopitem.Bonus);
        bonusKeyboard = keyboard.Max(b => b.GetComponent<PickablesScript>().Shopitem.Bonus);
        bonusMouse = mouse.Max(b => b.GetComponent<PickablesScript>().Shopitem.Bonus);

        bonusMonitor = 0;
        // Monitor bonuses stack, capped at the three best. Bonuses 5, 3, 2 and 1 sort to 5, 3, 2,
        // 1 and give 10, while three or fewer monitors are simply summed.
        if (monitor.Count <= 3)
        {
            foreach (var item in monitor)
            {
                bonusMonitor += item.GetComponent<PickablesScript>().Shopitem.Bonus;
            }
        }
        else
        {
            List<ShopItemPC> buffer = new List<ShopItemPC>();
            foreach (var item in monitor)
            {
                buffer.Add(item.GetComponent<PickablesScript>().Shopitem);
            }

            buffer = buffer.OrderByDescending(b => b.Bonus).ToList();
            for (int i = 0; i < 3; i++)
            {
                bonusMonitor += buffer[i].Bonus;
            }
        }

        // With desk 2, chair 1, monitors 10, tower 3, keyboard 1 and mouse 1, totalBonus is 18.
        totalBonus = bonusMeja + bonusKursi + bonusMonitor + bonusTower + bonusKeyboard + bonusMouse;
    }

    private void ResetBonus()
    {
        bonusMeja = 0;
        bonusKursi = 0;
        bonusTower = 0;
        bonusMonitor = 0;
        bonusKeyboard = 0;
        bonusMouse = 0;

        totalBonus = 0;
    }

    /// <summary>
    /// Clears whichever slot holds the punched kid. When bocah1 is cleared, Update resets the
    /// watching timer on the next frame.
    /// </summary>
    public void RemoveBocahDitonjok(BocahNPCScript bocah)
    {
        if(bocah1 == bocah)
        {
            bocah1 = null;
        }
        else if(bocah2 == bocah)
        {
            bocah2 = null;
        }
        // The customer calms down unless the internet is down, which keeps it angry.
        if (customer && customer.IsAngry && !SceneInstance<GameManager>.Instance.IsInternetMati)
        {
            customer.SetAngry(false);
        }
    }

    /// <summary>
    /// Both kids run off and GameManager is told the fight is over. The fight effect is stopped but
    /// not destroyed here.
    /// </summary>
    public void SelesaiBerantem()
    {
        if (bocah1 != null)
        {
            bocah1.Kabur();
            bocah1 = null;
        }
        if (bocah2 != null)
        {
            bocah2.Kabur();
            bocah2 = null;
        }

        SceneInstance<GameManager>.Instance.SelesaiBerantem();
        // Relies on berantemParticles having been set when Update spawned the fight effect.
        berantemParticles.GetComponent<AudioSource>().Stop();
        foreach (var ps in berantemParticles.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// One sprite gives a still screen; several make MonitorScreenScript cycle through them.
    /// </summary>
    private void SetMonitorScreen(Sprite[] images)
    {
        foreach (var m in monitor)
        {
            m.GetComponent<MonitorScreenScript>().SetScreen(images);
        }
    }

    /// <summary>
    /// The state is set first so the screens go off, then the occupants are sent away.
    /// </summary>
    public void MatiListrik()
    {
        State = PCState.MatiListrik;
        UsirCustomerBocah();
    }

    private void SetCanvasPos()
    {
        if (canvas.activeSelf)
        {
            // The canvas sits at the high anchor when any monitor or tower is on the desk, and at
            // the low one otherwise.
            if (monitor.Count > 0 || tower.Count > 0)
            {
                // Skips the move when the canvas is already at the target. Otherwise a running
                // tween is cancelled first, so two moves never pull against each other.
                if (!Mathf.Approximately(rectCanvas.localPosition.y, canvasHighPos.localPosition.y))
                {
                    LeanTween.cancel(rectCanvas);
                    LeanTween.moveLocalY(canvas, canvasHighPos.localPosition.y, 0.1f).setEaseInOutQuad();
                }
            }
            else
            {
                if (!Mathf.Approximately(rectCanvas.localPosition.y, canvasLowPos.localPosition.y))
                {
                    LeanTween.cancel(rectCanvas);
                    LeanTween.moveLocalY(canvas, canvasLowPos.localPosition.y, 0.1f).setEaseInOutQuad();
                }
            }
        }
    }

    public void SetCanvasTableNum(int num)
    {
        // Does nothing if either array is empty. A num of -1 hides every number canvas, as
        // RemovePC does; any other value shows them all with that number.
        if (tableNumCanvas.Length > 0 && tableNumText.Length > 0)
        {
            if (num == -1)
            {
                foreach (var canvas in tableNumCanvas)
                {
                    canvas.SetActive(false);
                }
                return;
            }
            foreach (var canvas in tableNumCanvas)
            {
                canvas.SetActive(true);
            }

            foreach (var text in tableNumText)
            {
                text.text = num.ToString();
            }
        }
    }

    private void CheckPCParts()
    {
        // Child 0 of each icon is shown when the part is missing, and child 1 when it is present.
        chairImg.transform.GetChild(0).gameObject.SetActive(chair.Count > 0 ? false : true);
        chairImg.transform.GetChild(1).gameObject.SetActive(chair.Count > 0 ? true : false);

        monitorImg.transform.GetChild(0).gameObject.SetActive(monitor.Count > 0 ? false : true);
        monitorImg.transform.GetChild(1).gameObject.SetActive(monitor.Count > 0 ? true : false);

        keyboardImg.transform.GetChild(0).gameObject.SetActive(keyboard.Count > 0 ? false : true);
        keyboardImg.transform.GetChild(1).gameObject.SetActive(keyboard.Count > 0 ? true : false);

        towerImg.transform.GetChild(0).gameObject.SetActive(tower.Count > 0 ? false : true);
        towerImg.transform.GetChild(1).gameObject.SetActive(tower.Count > 0 ? true : false);

        mouseImg.transform.GetChild(0).gameObject.SetActive(mouse.Count > 0 ? false : true);
        mouseImg.transform.GetChild(1).gameObject.SetActive(mouse.Count > 0 ? true : false);

        if (chair.Count > 0 && monitor.Count > 0 && keyboard.Count > 0 && tower.Count > 0 && mouse.Count > 0)
        {
            // Registration happens once per completion. Adding more parts to a complete set
            // changes nothing here.
            if (!IsMade)
            {
                canvas.SetActive(false);
                SetCanvasPos();
                // The desk is added to computers and BillingManager before State is set, so the
                // setter can find this desk's index.
                SceneInstance<GameManager>.Instance.computers.Add(this);
                SceneInstance<GameManager>.Instance.UpdateTableNumbers();
                SceneInstance<BillingManager>.Instance.CreatePC(this);

                IsMade = true;
                if (!SceneInstance<GameManager>.Instance.IsMatiLampu && !SceneInstance<GameManager>.Instance.IsLagiBerantem)
                {
                    State = PCState.Standby;
                }
                else
                {
                    State = PCState.MatiListrik;
                }
            }
        }
        else if (chair.Count <= 0 || monitor.Count <= 0 || keyboard.Count <= 0 || tower.Count <= 0 || mouse.Count <= 0)
        {
            // Losing any part shows the parts canvas, unregisters a registered desk and handles
            // the occupants.
            canvas.SetActive(true);
            SetCanvasPos();
            State = PCState.NotReady;
            if (IsMade)
            {
                RemovePC();
            }
            IsMade = false;

            // While a fight is on, occupants stay put; only a fight with both kids at this desk is
            // ended.
            if (!SceneInstance<GameManager>.Instance.IsLagiBerantem)
            {
                UsirCustomerBocah();
            }
            else
            {
                if (bocah1 != null && bocah2 != null)
                {
                    SelesaiBerantem();
                }
            }
        }
    }

    public void TablePickedUp()
    {
        // Every part is released (IsPartOfSet false) so it can join another set. CheckPCParts then
        // sees the empty lists and unregisters the desk.
        foreach (var c in chair)
        {
            c.GetComponent<PickablesScript>().IsPartOfSet = false;
        }
        chair.Clear();
        firstChairRB = null;

        // Screens go off before the monitor list is cleared, because SetMonitorScreen reaches only
        // listed monitors.
        SetMonitorScreen(new Sprite[] { SceneInstance<GameManager>.Instance.offWallpaper });
        foreach (var m in monitor)
        {
            m.GetComponent<PickablesScript>().IsPartOfSet = false;
        }
        monitor.Clear();

        foreach (var k in keyboard)
        {
            k.GetComponent<PickablesScript>().IsPartOfSet = false;
        }
        keyboard.Clear();

        foreach (var t in tower)
        {
            t.GetComponent<PickablesScript>().IsPartOfSet = false;
        }
        tower.Clear();

        foreach (var m in mouse)
        {
            m.GetComponent<PickablesScript>().IsPartOfSet = false;
        }
        mouse.Clear();

        CheckPCParts();
    }

    public void RemovePC()
    {
        if (IsMade)
        {
            // The billing entry is looked up by this desk's index in computers. It must be removed
            // before RemoveComputer drops the desk from that list.
            SceneInstance<BillingManager>.Instance.RemoveListBillingPC(SceneInstance<GameManager>.Instance.computers.IndexOf(this));
            SceneInstance<GameManager>.Instance.RemoveComputer(this);
            SetCanvasTableNum(-1);
        }
        IsMade = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        var pickableObject = other.GetComponent<PickablesScript>();

        if (other.CompareTag("Chair"))
        {
            if (pickableObject != null)
            {
                // A part already held by any set is ignored, so one object never belongs to two
                // desks. Contains also guards against repeated trigger entries.
                if (pickableObject.IsPartOfSet) return;

                if (other.GetComponent<PickablesScript>() != null)
                {
                    if (!chair.Contains(other.transform))
                    {
                        chair.Add(other.transform);

                        // Only the first chair is watched for shoves and supplies the seating
                        // anchors.
                        if (chair.Count == 1)
                        {
                            firstChairRB = other.transform.GetComponent<Rigidbody>();
                        }

                        pickableObject.IsPartOfSet = true;

                        if (chair.Count == 1)
                        {
                            // Anchors are matched by exact child name. A name that is not found
                            // leaves that anchor at its earlier value.
                            foreach (Transform child in chair[0])
                            {
                                if (child.name == "SitPosition")
                                {
                                    npcSittingPos = child;
                                }
                                else if (child.name == "BocahSMPSitPosition")
                                {
                                    npcSMPSittingPos = child;
                                }
                                else if (child.name == "BocahPos1")
                                {
                                    bocahPos1 = child;
                                }
                                else if (child.name == "BocahPos2")
                                {
                                    bocahPos2 = child;
                                }
                            }
                        }

                        CheckPCParts();
                    }

                }
            }
        }
        else if (other.CompareTag("Monitor"))
        {
            if (pickableObject != null)
            {
                if (pickableObject.IsPartOfSet) return;

                if (!monitor.Contains(other.transform))
                {
                    monitor.Add(other.transform);
                    pickableObject.IsPartOfSet = true;
                    CheckPCParts();
                }
            }
        }
        else if (other.CompareTag("Keyboard"))
        {
            if (pickableObject != null)
            {
                if (pickableObject.IsPartOfSet) return;

                if (!keyboard.Contains(other.transform))
                {
                    keyboard.Add(other.transform);
                    pickableObject.IsPartOfSet = true;
                    CheckPCParts();
                }
            }
        }
        else if (other.CompareTag("Tower"))
        {
            if (pickableObject != null)
            {
                if (pickableObject.IsPartOfSet) return;

                if (!tower.Contains(other.transform))
                {
                    tower.Add(other.transform);
                    pickableObject.IsPartOfSet = true;
                    CheckPCParts();
                }
            }
        }
        else if (other.CompareTag("Mouse"))
        {
            if (pickableObject != null)
            {
                if (pickableObject.IsPartOfSet) return;

                if (!mouse.Contains(other.transform))
                {
                    mouse.Add(other.transform);
                    pickableObject.IsPartOfSet = true;
                    CheckPCParts();
                }
            }
        }
    }

    private void RemoveChair(Transform chairToRemove)
    {
        if (chair.Contains(chairToRemove))
        {
            var pickableObject = chairToRemove.GetComponent<PickablesScript>();

            // Removing chair[0] promotes the next chair, whose anchors and Rigidbody replace the
            // old ones. Because the occupied seat has left, the occupants are cleared and the
            // state is reset.
            if (chair.Count > 0 && chairToRemove == chair[0])
            {
                chair.Remove(chairToRemove);
                pickableObject.IsPartOfSet = false;

                if (chair.Count > 0)
                {
                    foreach (Transform child in chair[0])
                    {
                        if (child.name == "SitPosition")
                        {
                            npcSittingPos = child;
                        }
                        else if (child.name == "BocahSMPSitPosition")
                        {
                            npcSMPSittingPos = child;
                        }
                        else if (child.name == "BocahPos1")
                        {
                            bocahPos1 = child;
                        }
                        else if (child.name == "BocahPos2")
                        {
                            bocahPos2 = child;
                        }
                    }
                }

                // During a fight the state is left alone, and only a fight with both kids at this
                // desk is ended.
                if (!SceneInstance<GameManager>.Instance.IsLagiBerantem)
                {
                    UsirCustomerBocah();
                    // In a blackout the desk stays dark.
                    State = SceneInstance<GameManager>.Instance.IsMatiLampu ? PCState.MatiListrik : PCState.Standby;
                }
                else
                {
                    if (bocah1 != null && bocah2 != null)
                    {
                        SelesaiBerantem();
                    }
                }
            }
            else
            {
                // A spare chair leaves without disturbing anyone.
                chair.Remove(chairToRemove);
                pickableObject.IsPartOfSet = false;
            }

            // With no chair left every anchor is cleared, and CheckPCParts then sets NotReady.
            if (chair.Count == 0)
            {
                npcSittingPos = null;
                npcSMPSittingPos = null;
                bocahPos1 = null;
                bocahPos2 = null;
                firstChairRB = null;
            }
            else
            {
                firstChairRB = chair[0].GetComponent<Rigidbody>();
            }

            CheckPCParts();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var pickableObject = other.GetComponent<PickablesScript>();

        if (other.CompareTag("Chair"))
        {
            // RemoveChair ignores chairs that are not in the set.
            RemoveChair(other.transform);
        }
        else if (other.CompareTag("Monitor"))
        {
            if (monitor.Contains(other.transform))
            {
                // The leaving monitor is switched off first, since SetMonitorScreen will no longer
                // reach it.
                var screenScript = other.GetComponent<MonitorScreenScript>();
                screenScript.SetScreen(new Sprite[] { SceneInstance<GameManager>.Instance.offWallpaper });

                monitor.Remove(other.transform);
                // Members were only ever added with a PickablesScript, so pickableObject is set
                // here.
                pickableObject.IsPartOfSet = false;
                CheckPCParts();
            }
        }
        else if (other.CompareTag("Keyboard"))
        {
            if (keyboard.Contains(other.transform))
            {
                keyboard.Remove(other.transform);
                pickableObject.IsPartOfSet = false;
                CheckPCParts();
            }
        }
        else if (other.CompareTag("Tower"))
        {
            if (tower.Contains(other.transform))
            {
                tower.Remove(other.transform);
                pickableObject.IsPartOfSet = false;
                CheckPCParts();
            }
        }
        else if (other.CompareTag("Mouse"))
        {
            if (mouse.Contains(other.transform))
            {
                mouse.Remove(other.transform);
                pickableObject.IsPartOfSet = false;
                CheckPCParts();
            }
        }
    }

    /// <summary>
    /// True only while a session is running.
    /// </summary>
    public bool ShouldUpdateBilling()
    {
        return State == PCState.InUse;
    }
}
