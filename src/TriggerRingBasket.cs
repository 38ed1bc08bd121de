/*
 * Trigger volume on the basket ring: each collider tagged BasketBall that enters it adds one point
 * to basketManager and, if particleEffect is set, spawns that effect at the ring.
 */
using UnityEngine;

public class TriggerRingBasket : MonoBehaviour
{
    public OnTriggerNPCBasket basketManager;
    public GameObject particleEffect;

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("BasketBall"))
        {
            basketManager.AddPoint();
            if(particleEffect != null)
            {
                Instantiate(particleEffect, transform.position, particleEffect.transform.rotation);
            }
        }
    }
}
