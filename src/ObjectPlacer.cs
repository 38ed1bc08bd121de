using UnityEngine;

namespace BuildSystem
{
    /// <summary>
    /// Sits beside PlayerScript on the camera holder. While toggled on it shows a ghost of the held
    /// item where the player looks, and on the place key puts the item there if the ghost is free.
    /// </summary>
    public class ObjectPlacer : MonoBehaviour
    {
        public KeyCode placeKey = KeyCode.Mouse0;
        public float placeDistance = 3f;
        /// <summary> What the ghost can rest on; NonCollision (held item, ghost) is always skipped. </summary>
        public LayerMask placeLayers = ~0;

        [Header("Ghost")]
        public Material placeableMat;
        public Material unplaceableMat;

        /// <summary> Set by the ghost's PlaceObjCollisionDetector. </summary>
        public bool isGhostColliding;

        const float SURFACE_GAP = 0.01f;

        BuildItem _itemToPlace;
        GameObject _heldObj;
        GameObject _ghost;
        PlayerScript _playerScript;

        void Awake()
        {
            _playerScript = GetComponent<PlayerScript>();
        }

        public void SetObjectToPlace(BuildItem item, GameObject heldObj)
        {
            _itemToPlace = item;
            _heldObj = heldObj;
        }

        /// <summary> On shows the ghost of the item set last; off removes it. </summary>
        public void Toggle(bool isOn)
        {
            if (_ghost != null)
            {
                Destroy(_ghost);
                _ghost = null;
            }
            isGhostColliding = false;

            if (isOn && _itemToPlace != null && _itemToPlace.Prefab != null)
                _ghost = CreateGhost(_itemToPlace.Prefab);
        }

        void Update()
        {
            if (_ghost == null || Time.timeScale == 0)
                return;

            RaycastHit hit;
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            int layers = placeLayers & ~(1 << LayerMask.NameToLayer("NonCollision"));
            // Turned with the player's yaw only.
            _ghost.transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f)
                * _itemToPlace.Prefab.transform.rotation;
            bool onSurface = Physics.Raycast(transform.position, forward, out hit, placeDistance, layers);
            _ghost.transform.position = onSurface ? hit.point : transform.position + forward * placeDistance;
            if (onSurface)
            {
                // Moved out along the normal until its box rests on the surface; the gap keeps it
                // from counting as colliding with it.
                Bounds box = _ghost.GetComponent<Collider>().bounds;
                float depth = Vector3.Dot(hit.point - box.center, hit.normal) + Vector3.Scale(box.extents, hit.normal).magnitude;
                _ghost.transform.position += hit.normal * (depth + SURFACE_GAP);
            }

            if (Input.GetKeyDown(placeKey) && !isGhostColliding)
                Place();
        }

        void Place()
        {
            GameObject placedObj = _heldObj;
            placedObj.transform.SetParent(SceneInstance<GameManager>.Instance.WarnetItemParent);
            placedObj.transform.position = _ghost.transform.position;
            placedObj.transform.rotation = _ghost.transform.rotation;

            // PlayerScript toggles this placer off and forgets the held object.
            _playerScript.PlaceObject(placedObj, _itemToPlace.isWallObject);
            _heldObj = null;
        }

        /// <summary>
        /// A copy of the prefab with its behaviours off, its colliders as triggers and no item flag,
        /// so it only reports overlaps and counts as no item to any trigger.
        /// </summary>
        GameObject CreateGhost(GameObject prefab)
        {
            GameObject ghost = Instantiate(prefab);
            ghost.name = prefab.name + " (Ghost)";
            // Untagged, so triggers that check tags (the basket ring, a desk's parts) ignore the preview.
            ghost.tag = "Untagged";

            foreach (Behaviour behaviour in ghost.GetComponentsInChildren<Behaviour>(true))
                behaviour.enabled = false;
            foreach (EntityEnumFlag flag in ghost.GetComponentsInChildren<EntityEnumFlag>(true))
                Destroy(flag);
            foreach (Collider col in ghost.GetComponentsInChildren<Collider>(true))
                col.isTrigger = true;
            foreach (Rigidbody rb in ghost.GetComponentsInChildren<Rigidbody>(true))
                rb.isKinematic = true;

            int ghostLayer = LayerMask.NameToLayer("NonCollision");
            foreach (Transform tr in ghost.GetComponentsInChildren<Transform>(true))
                tr.gameObject.layer = ghostLayer;

            PlaceObjCollisionDetector detector = ghost.AddComponent<PlaceObjCollisionDetector>();
            detector.objPlacer = this;
            detector.placeableMat = placeableMat;
            detector.unplaceableMat = unplaceableMat;
            return ghost;
        }
    }
}
