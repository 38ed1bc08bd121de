// Stand-in for the PedestrianSystem package: its manager component, with no members called by the game.
using UnityEngine;

namespace PedestrianSystem
{
    public class PedestrianSystemManager : MonoBehaviour
    {
    }
}
