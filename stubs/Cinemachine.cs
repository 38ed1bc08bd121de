// Stand-in for the Cinemachine package: a virtual camera that is only switched on and off.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
    }
}
