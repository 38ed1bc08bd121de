/*
 * Drives the first-person player's hands. Each frame it tints the crosshair by what a forward
 * raycast from this transform hits, and while time runs it turns key presses into throw, interact
 * and punch actions. Interact starts Pickup, which parks the hit object in front of the camera,
 * saves its layers in heldObjLayers and hands it to ObjectPlacer. The object leaves through
 * ThrowHeldObj or PlaceObject, and both restore the saved layers one physics step later. heldObj,
 * canPickup, canThrow and readyToHit are the shared state that gates these actions, and the camera
 * section swaps between the follow and warnet cameras together with player control and cursor.
 */
using BuildSystem;
using Cinemachine;
using StarterAssets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerScript : MonoBehaviour
{
    public LayerMask interactablesLayersMask;
    public LayerMask raycastLayers;
    [Header("Pickup Related")]
    List<int> heldObjLayers = new List<int>();
    /// <summary>
    /// Shared by the crosshair, Interact, HitEvent and Pickup; Pickup relies on the raycast
    /// Interact has just made.
    /// </summary>
    RaycastHit hit;
    RaycastHit throwRayHit;
    Camera mainCam;
    public KeyCode interactKey;
    public float raycastDist;
    public float pickupObjAnimDur;

    //pick up related
    ObjectPlacer objPlacerScript;
    GameObject heldObj;

    [Header("Throw")]
    public KeyCode throwKey;
    public float throwForce;
    public float disableThrowRaycastDist = 1f;
    public float disableThrowMaxXLookAngle = 60f;
    /// <summary>
    /// False while the pickup tween runs and after a throw, so a throw can't cut into the move to
    /// the camera.
    /// </summary>
    bool canThrow;

    [Header("UI")]
    public Image crosshair;
    public GameObject mainInteractButton;
    public GameObject holdingObjButtons;
    public GameObject mainControl;
    public GameObject controlLagiInteract;

    [Header("Punch")]
    public KeyCode punchKey = KeyCode.Mouse1;
    public Animator handsAnim;
    public float handMoveDur;
    /// <summary>
    /// Hand height recorded in Start, used to raise the hands again after a throw, a placement or
    /// leaving the warnet camera.
    /// </summary>
    float _initialHandsYPosition;
    public float handDownY = -0.25f;
    bool readyToHit;
    /// <summary>
    /// Stays false from the start of a pickup until its tween ends, so another Interact during the
    /// tween does nothing.
    /// </summary>
    bool canPickup = true;
    public GameObject hitEffect, hitEffectOnePunch;

    [Header("Player Character")]
    public GameObject PlayerPrefab;

    private FirstPersonController _playerController;
    private StarterAssetsInputs _playerInput;
    public PlayerInteractScript playerInteractScript;
    public PlayerInteractScript PlayerInteractScript => playerInteractScript;

    [Header("Player Camera & Inputs")]
    public CinemachineVirtualCamera PlayerFollowCamera;
    public CinemachineVirtualCamera WarnetCamera;

    public bool IsDisableFirstPerson;

    /// <summary>
    /// For checking whether player is interacting with warnet
    /// </summary>
    [SerializeField]
    private bool _isOnWarnetCamera;

    public UnityEvent OnOpenWarnetScreen;

    /// <summary>
    /// Setting true invokes OnOpenWarnetScreen every time, even if it was already true; setting
    /// false raises nothing.
    /// </summary>
    public bool IsOnWarnetCamera
    {
        get => _isOnWarnetCamera;
        set
        {
            _isOnWarnetCamera = value;

            if (_isOnWarnetCamera)
            {
                OnOpenWarnetScreen?.Invoke();
            }
        }
    }

    private void Awake()
    {

    }

    void Start()
    {
        _playerController = PlayerPrefab.GetComponent<FirstPersonController>();
        _playerInput = PlayerPrefab.GetComponent<StarterAssetsInputs>();
        playerInteractScript = PlayerPrefab.GetComponent<PlayerInteractScript>();
        mainCam = Camera.main;

        objPlacerScript = GetComponent<ObjectPlacer>();
        objPlacerScript.enabled = false;

        _initialHandsYPosition = handsAnim.transform.localPosition.y;
        readyToHit = true;

        // Applies the serialized starting value, so a scene saved with _isOnWarnetCamera true
        // starts on the warnet camera with control off and also fires OnOpenWarnetScreen.
        ChangeCameraWarnet(IsOnWarnetCamera);
    }

    void Update()
    {
        #region Crosshair
        // Green when a trigger event is pending or a Pickables object is ahead, red for an
        // InteractableNPC, and white otherwise, including whenever something is held.
        if (heldObj == null)
        {
            if (playerInteractScript.CurrentTriggerEvent != null)
            {
                crosshair.color = Color.green;
            }
            else if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, raycastDist, raycastLayers))
            {
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Pickables"))
                {
                    crosshair.color = Color.green;
                }
                else if (hit.transform.gameObject.layer == LayerMask.NameToLayer("InteractableNPC"))
                {
                    crosshair.color = Color.red;
                }
                else
                {
                    crosshair.color = Color.white;
                }
            }
            else
            {
                crosshair.color = Color.white;
            }
        }
        else
        {
            crosshair.color = Color.white;
        }
        #endregion

        // A time scale of zero blocks all three actions while the crosshair keeps updating.
        if (Time.timeScale != 0)
        {
            if (Input.GetKeyDown(throwKey))
            {
                ThrowHeldObj();
            }

            if (Input.GetKeyDown(interactKey))
            {
                Interact();
            }

            if (Input.GetKeyDown(punchKey))
            {
                //punching
                Punch();
            }
        }
    }

    #region ----INTERACTION
    public void Interact()
    {
        // Raycasts only when no trigger event is pending, so a trigger zone takes priority over
        // objects in view.
        if (playerInteractScript.CurrentTriggerEvent == null)
        {
            if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, raycastDist, raycastLayers))
            {
                if (CheckLayerInLayerMask.CheckLayer(interactablesLayersMask, hit.transform.gameObject.layer))
                {
                    if (hit.transform.CompareTag("Chair") || hit.transform.CompareTag("Monitor") ||
                    hit.transform.CompareTag("Keyboard") || hit.transform.CompareTag("Tower")
                    || hit.transform.CompareTag("Table") || hit.transform.CompareTag("Mouse") ||
                    hit.transform.CompareTag("MiscPickables") || hit.transform.CompareTag("BasketBall") || hit.transform.CompareTag("PaintCan"))
                    {
                        //pickup
                        if (heldObj == null)
                        {
                            // The body of Pickup up to its first yield runs inside StartCoroutine,
                            // so it still sees the hit from this raycast.
                            StartCoroutine(Pickup());
                        }
                    }

                    if (hit.transform.CompareTag("PaintRack"))
                    {
                        //interact with the paint rack
                        var paintRack = hit.transform.GetComponent<PaintRackScript>();
                        paintRack.InteractPaint();
                    }
                }
            }
        }
    }

    public void Punch()
    {
        // readyToHit is cleared here and only ReadyToHit sets it back, so further presses do
        // nothing until then; holding an object or HasEntered being true also blocks a punch.
        if (heldObj == null && !playerInteractScript.HasEntered &&
            readyToHit)
        {
            readyToHit = false;
            handsAnim.SetTrigger("punch");
        }
    }

    public void PunchSwingSound()
    {
        Singleton<AudioManager>.Instance.PlayAudio("punchSwing1", "punchSwing2");
    }

    public void HitEvent()
    {
        if (heldObj != null)
        {
            return;
        }

        // A fresh ray is cast here, so the target is whatever is ahead when HitEvent runs, not
        // when the punch key was pressed.
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, raycastDist, raycastLayers))
        {
            if (CheckLayerInLayerMask.CheckLayer(interactablesLayersMask, hit.transform.gameObject.layer))
            {
                if (hit.transform.CompareTag("Bocah"))
                {
                    hit.transform.GetComponent<BocahNPCScript>().BocahDipukulKabur();
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
                else if (hit.transform.CompareTag("Bomber") || hit.transform.CompareTag("Hantu"))
                {
                    // One-punch mode takes 100 health in a single hit and shows the persistent
                    // hitEffectOnePunch object instead of spawning hitEffect.
                    if (SceneInstance<GameManager>.Instance.IsOnePunch)
                    {
                        hit.transform.GetComponent<HealthController>().ReduceHealth(100);
                        Singleton<AudioManager>.Instance.PlayAudio("drama");
                        hitEffectOnePunch.SetActive(true);
                    }
                    else
                    {
                        hit.transform.GetComponent<HealthController>().ReduceHealth(1);
                        Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                        Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                    }
                }
                else if (hit.transform.CompareTag("CustomerKabur"))
                {
                    hit.transform.GetComponent<CustomerNPCScript>().DitonjokPasKabur();
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
                else if (hit.transform.CompareTag("PintuMusang"))
                {
                    hit.transform.GetComponent<PintuWarnetMusangScript>().HitDoor(1f);
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
                else if (hit.transform.CompareTag("Tuyul"))
                {
                    hit.transform.GetComponent<NPCTuyulScript>().Hit();
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
                else if (hit.transform.CompareTag("Polisi"))
                {
                    // Its setter sends the player to jail when the count equals
                    // policeHitCountToPrison, which is 3 by default.
                    SceneInstance<GameManager>.Instance.policeManager.PoliceHitCount++;
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
                else if (hit.transform.CompareTag("BossMajek"))
                {
                    hit.transform.GetComponent<MayorBossScript>().DitonjokPlayer();
                    Instantiate(hitEffect, hit.point, hitEffect.transform.rotation);
                    Singleton<AudioManager>.Instance.PlayAudio("punchHit");
                }
            }
        }
    }

    public void ReadyToHit()
    {
        readyToHit = true;
    }
    #endregion

    #region ----PICKUP AND THROW
    IEnumerator Pickup()
    {
        if (canPickup)
        {
            canPickup = false;
            canThrow = false;
            Singleton<AudioManager>.Instance.PlayAudio("pickup");
            LeanTween.moveLocalY(handsAnim.gameObject, handDownY, handMoveDur);

            heldObj = hit.transform.gameObject;
            PickablesScript pickScript = hit.transform.GetComponent<PickablesScript>();

            // The table's ComputerSetScript is found even if inactive, told the table was picked
            // up, then hidden while carried; RestoreObjectPropertiesAndLayers shows it again.
            if (heldObj.CompareTag("Table"))
            {
                heldObj.GetComponentInChildren<ComputerSetScript>(true).TablePickedUp();
                heldObj.GetComponentInChildren<ComputerSetScript>().gameObject.SetActive(false);
            }

            if (heldObj.CompareTag("Table") || heldObj.CompareTag("Chair"))
            {
                // A carried table or chair stops acting as a NavMeshObstacle; the obstacle is
                // re-enabled once the object is thrown or placed.
                heldObj.GetComponent<NavMeshObstacle>().enabled = false;
            }

            foreach (var rb in heldObj.GetComponentsInChildren<Rigidbody>())
            {
                // Kinematic bodies follow the new parent instead of falling while carried.
                rb.isKinematic = true;
            }

            //change layer
            heldObjLayers.Clear();
            heldObjLayers.Add(heldObj.layer);
            // Only the root and its direct children move to NonCollision; deeper descendants keep
            // their layers and are not saved.
            heldObj.layer = LayerMask.NameToLayer("NonCollision");

            foreach (Transform tr in heldObj.transform)
            {
                heldObjLayers.Add(tr.gameObject.layer);
                tr.gameObject.layer = LayerMask.NameToLayer("NonCollision");
            }

            heldObj.transform.SetParent(this.transform);

            // canThrow, canPickup and the placer toggle wait for this tween to finish, even though
            // the placer is given the object and enabled right away below.
            LeanTween.moveLocal(heldObj, pickScript.positionOnCam, pickupObjAnimDur).setOnComplete(() =>
            {
                canThrow = true;
                canPickup = true;
                objPlacerScript.Toggle(true);
            });
            LeanTween.rotateLocal(heldObj, pickScript.rotationOnCam, pickupObjAnimDur);

            objPlacerScript.SetObjectToPlace(pickScript.itemToPlace, heldObj);
            objPlacerScript.enabled = true;
            yield return new WaitForEndOfFrame();
        }

    }

    public void ThrowHeldObj()
    {
        if (heldObj != null && canThrow)
        {
            // eulerAngles.x lies in 0 to 360: up to 60 is level or looking down at most 60
            // degrees, above 270 is looking up. With the default 60, a pitch of 45 or 300 allows a
            // throw while 75 blocks it.
            if (transform.rotation.eulerAngles.x <= disableThrowMaxXLookAngle ||
            transform.rotation.eulerAngles.x > 270)
            {
                // Anything on raycastLayers within disableThrowRaycastDist ahead (1 unit by
                // default) blocks the throw, so the object is not released into it.
                if (!Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward),
                out throwRayHit, disableThrowRaycastDist, raycastLayers))
                {
                    canThrow = false;
                    Singleton<AudioManager>.Instance.PlayAudio("throw");
                    LeanTween.moveLocalY(handsAnim.gameObject, _initialHandsYPosition, handMoveDur);
                    objPlacerScript.Toggle(false);
                    objPlacerScript.enabled = false;

                    // The object is released one unit ahead of this transform.
                    heldObj.transform.position = transform.position + transform.forward;
                    //empty parent if NoSave flag is true
                    EntityEnumFlag flag = heldObj.GetComponent<EntityEnumFlag>();

                    if (flag != null)
                    {
                        // NoSave objects go to the scene root; everything else, including objects
                        // without EntityEnumFlag, goes under WarnetItemParent.
                        if (flag.EntityEnum.HasFlag(EntityEnum.NoSave))
                        {
                            heldObj.transform.parent = null;
                        }
                        else
                        {
                            heldObj.transform.SetParent(SceneInstance<GameManager>.Instance.WarnetItemParent);
                        }
                    }
                    else
                    {
                        heldObj.transform.SetParent(SceneInstance<GameManager>.Instance.WarnetItemParent);
                    }

                    // The ray through the viewport centre gives the camera's look direction for
                    // the impulse.
                    Ray ray = mainCam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

                    heldObj.GetComponent<Rigidbody>().isKinematic = false;
                    heldObj.GetComponent<Rigidbody>().AddForce(ray.direction * throwForce, ForceMode.Impulse);

                    //restore layer
                    StartCoroutine(RestoreObjectPropertiesAndLayers(heldObj, heldObj.CompareTag("BasketBall")));

                    heldObj.GetComponent<PickablesScript>().Thrown();

                    // Cleared straight away while the layer restore waits a physics step; it keeps
                    // its own copy of heldObjLayers, so a new pickup before then is safe.
                    heldObj = null;
                }
            }
        }
    }

    public void PlaceObject(GameObject placedObj, bool isWallObj)
    {
        Singleton<AudioManager>.Instance.PlayAudio("place");
        LeanTween.moveLocalY(handsAnim.gameObject, _initialHandsYPosition, handMoveDur);

        StartCoroutine(RestoreObjectPropertiesAndLayers(placedObj));
        // Bodies stay kinematic for wall objects, so those hang where placed, and turn dynamic for
        // everything else.
        foreach (var rb in heldObj.GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = isWallObj;
        }

        var poster = heldObj.GetComponent<PosterController>();
        // A special poster swaps its texture on its first placement and then loses IsSpecial, so
        // later placements skip this.
        if (poster && poster.IsSpecial)
        {
            poster.ChangeTextureWhenPlaced(true);
            poster.IsSpecial = false;
        }

        heldObj = null;
        objPlacerScript.Toggle(false);
        objPlacerScript.enabled = false;
    }

    /// <summary>
    /// Waits one physics step, then re-enables the table's computer set and the table or chair
    /// NavMeshObstacle and writes the saved layers back. Index 0 goes to the root and index 1
    /// onward to the direct children in order, which expects the same child count as at pickup.
    /// </summary>
    IEnumerator RestoreObjectPropertiesAndLayers(GameObject obj, bool restoreToDefaultLayer = false)
    {
        // A copy under the field's name: a pickup during the wait refills the field for its own
        // object.
        List<int> heldObjLayers = new List<int>(this.heldObjLayers);
        yield return new WaitForFixedUpdate();

        if (obj.CompareTag("Table"))
        {
            obj.GetComponentInChildren<ComputerSetScript>(true).gameObject.SetActive(true);
        }

        if (obj.CompareTag("Table") || obj.CompareTag("Chair"))
        {
            obj.GetComponent<NavMeshObstacle>().enabled = true;
        }

        // Set for basketballs by ThrowHeldObj: every saved entry becomes Default, so the ball and
        // its children end up on Default instead of their original layers.
        if (restoreToDefaultLayer)
        {
            for (int i = 0; i < heldObjLayers.Count; i++)
            {
                heldObjLayers[i] = LayerMask.NameToLayer("Default");
            }
        }

        obj.layer = heldObjLayers[0];
        int index = 1;

        foreach (Transform tr in obj.transform)
        {
            tr.gameObject.layer = heldObjLayers[index];
            index++;
        }

        heldObjLayers.Clear();
    }
    #endregion

    #region ----CAMERA CHANGER

    public void ChangeCameraWarnet(bool state)
    {
        IsOnWarnetCamera = state;
        WarnetCamera.enabled = state;

        if (!heldObj)
        {
            // With empty hands they drop on entering the warnet view and rise on leaving; while
            // holding, Pickup has already lowered them and they stay put.
            handsAnim.gameObject.LeanMoveLocalY(state ? handDownY : _initialHandsYPosition, handMoveDur);
        }

        DisableFirstPerson(state);
    }

    public void DisableCursor(bool state)
    {
        // true frees and shows the cursor and stops look input; false locks and hides it and lets
        // look input through again.
        Cursor.lockState = state ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = state;
        _playerInput.cursorLocked = !state;
        _playerInput.cursorInputForLook = !state;

        ResetCameraRotation();
    }

    public void DisableFirstPerson(bool state)
    {
        IsDisableFirstPerson = state;
        PlayerFollowCamera.enabled = !state;
        _playerController.enabled = !state;
        DisableCursor(state);
        crosshair.enabled = !state;
    }

    public void ResetCameraRotation()
    {
        // Clearing the stored look input keeps a leftover look delta from turning the camera once
        // control returns.
        _playerInput.look = Vector2.zero;
    }

    #endregion
}
