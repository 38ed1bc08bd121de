/*
 * Raises and lowers the object's local Y around its starting height while the character controller
 * moves sideways. It uses the sine of a running timer, with speed and height taken from the sprint
 * or walk settings. When movement stops, the timer resets and Y eases back toward the rest height.
 */
using UnityEngine;
using StarterAssets;

public class HeadBob : MonoBehaviour
{
    public CharacterController controller;
    public StarterAssetsInputs input;

    public float walkingBobbingSpeed = 14f;
    public float walkingBobbingAmount = 0.05f;
    public float sprintBobbingSpeed = 18f;
    public float sprintBobbingAmount = 0.05f;

    float defaultPosY;
    float timer;
    void Start()
    {
        defaultPosY = transform.localPosition.y;
    }
    void Update()
    {
        if (controller.enabled)
        {
            // Only horizontal velocity counts, so falling or jumping straight up does not bob;
            // either X or Z must exceed 0.1.
            if (Mathf.Abs(controller.velocity.x) > 0.1f || Mathf.Abs(controller.velocity.z) > 0.1f)
            {
                float bobbingSpeed = input.sprint ? sprintBobbingSpeed : walkingBobbingSpeed;
                float bobbingAmount = input.sprint ? sprintBobbingAmount : walkingBobbingAmount;

                // Example: at a speed of 14 and 60 fps the timer gains about 0.23 per frame,
                // giving one full sine cycle roughly every 0.45 seconds.
                timer += Time.deltaTime * bobbingSpeed;
                transform.localPosition = new Vector3(transform.localPosition.x, defaultPosY + Mathf.Sin(timer) * bobbingAmount, transform.localPosition.z);
            }
            else
            {
                timer = 0;
                // Eases back with a frame-rate dependent lerp, using the walking speed as the
                // rate, instead of snapping to the rest height.
                transform.localPosition = new Vector3(
                    transform.localPosition.x,
                    Mathf.Lerp(transform.localPosition.y, defaultPosY, Time.deltaTime * walkingBobbingSpeed),
                    transform.localPosition.z);
            }
        }
    }
}
