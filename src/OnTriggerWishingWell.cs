/*
 * Trigger event that hands interaction to the scene's wishing well instance.
 */
using UnityEngine;

public class OnTriggerWishingWell : MonoBehaviour, ITriggerEvent
{
    public void Execute()
    {
        SceneInstance<WishingWellSceneInstance>.Instance.Interact();
    }
}
