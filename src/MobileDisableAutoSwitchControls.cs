/*
 * An empty MonoBehaviour component with no fields or behavior of its own.
 */
using UnityEngine;
using Cinemachine;

public class MobileDisableAutoSwitchControls : MonoBehaviour
{
}
