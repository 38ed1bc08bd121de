// Stand-in for the StarterAssets first-person package: the input holder and a simple first-person controller.
using UnityEngine;

namespace StarterAssets
{
    /// <summary>Input values the host (or a script) sets; the controller reads them each frame.</summary>
    public class StarterAssetsInputs : MonoBehaviour
    {
        public Vector2 move;
        public Vector2 look;
        public bool sprint;
        public bool cursorLocked = true;
        public bool cursorInputForLook = true;
    }

    /// <summary>
    /// While enabled, walks by move (local x/z, through the CharacterController when there is an enabled one),
    /// turns the body by look.x and pitches CinemachineCameraTarget by look.y.
    /// </summary>
    public class FirstPersonController : MonoBehaviour
    {
        public float MoveSpeed = 4f;
        public float SprintSpeed = 6f;
        /// <summary>Degrees turned per unit of look input.</summary>
        public float RotationSpeed = 1f;
        /// <summary>RotationSpeed at camera sensitivity 1.</summary>
        public float BaseRotationSpeed = 1f;
        public GameObject CinemachineCameraTarget;

        private StarterAssetsInputs _input;
        private CharacterController _controller;
        private float _pitch;

        /// <summary>RotationSpeed = BaseRotationSpeed times the saved camera sensitivity.</summary>
        public void SetRotationSpeedBasedOnSave()
        {
            PlayerSaveData data = SaveLoadDataManager.Instance.PlayerSaveData;
            RotationSpeed = BaseRotationSpeed * (data != null ? data.CameraSensitivity : 1f);
        }

        private void Start()
        {
            _input = GetComponent<StarterAssetsInputs>();
            _controller = GetComponent<CharacterController>();
        }

        private void Update()
        {
            if (_input == null)
            {
                return;
            }

            Vector3 euler = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(euler.x, euler.y + _input.look.x * RotationSpeed, euler.z);
            if (CinemachineCameraTarget != null)
            {
                _pitch = Mathf.Clamp(_pitch + _input.look.y * RotationSpeed, -89f, 89f);
                CinemachineCameraTarget.transform.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
            }

            float speed = _input.sprint ? SprintSpeed : MoveSpeed;
            Vector3 step = transform.TransformDirection(new Vector3(_input.move.x, 0f, _input.move.y)) * (speed * Time.deltaTime);
            if (_controller != null && _controller.enabled)
            {
                _controller.Move(step);
            }
            else
            {
                transform.position = transform.position + step;
            }
        }
    }
}
