using UnityEngine;

public class BasicRigidBodyPush : MonoBehaviour
{
    [Range(0.5f, 5f)]
    public float strength = 1.1f;
    public LayerMask pushLayers;
    public bool canPush;

    /// <summary>
    /// The CharacterController calls this on every collision while moving. canPush switches pushing
    /// on or off.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (canPush) PushRigidBodies(hit);
    }

    /// <summary>
    /// Impulse force is divided by the body's mass, so heavier objects move less. A diagonal move
    /// direction gives a horizontal part shorter than 1, which weakens the push.
    /// </summary>
    private void PushRigidBodies(ControllerColliderHit hit)
    {
        // https://docs.unity3d.com/ScriptReference/CharacterController.OnControllerColliderHit.html

        // make sure we hit a non kinematic rigidbody
        Rigidbody body = hit.collider.attachedRigidbody;
        if (body == null || body.isKinematic) return;

        // make sure we only push desired layer(s)
        var bodyLayerMask = 1 << body.gameObject.layer;
        // A layer becomes a single-bit mask, so layer 3 gives 8. The body is skipped unless that
        // bit is set in pushLayers.
        if ((bodyLayerMask & pushLayers.value) == 0) return;

        // We dont want to push objects below us
        if (hit.moveDirection.y < -0.3f) return;

        // Calculate push direction from move direction,
        // we only push objects to the sides never up and down
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        // Apply the push
        body.AddForce(pushDir * strength, ForceMode.Impulse);
    }
}
