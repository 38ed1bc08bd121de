/*
 * Turns every street-light object on at night and off by day, following the day/night manager's
 * events.
 */
using UnityEngine;

public class EnvironmentScript : MonoBehaviour
{
    [SerializeField] private GameObject[] _streetLights;
    
    void Start()
    {
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.AddListener(() =>
        {
            SetLights(false);
        });
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.AddListener(() =>
        {
            SetLights(true);
        });

        // The events fire only on transitions, so the current state is applied here once in case a
        // transition already happened.
        if (SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
        {
            SetLights(true);
        }
        else
        {
            SetLights(false);
        }
    }

    private void SetLights(bool state)
    {
        foreach (GameObject go in _streetLights)
        {
            go.SetActive(state);
        }
    }
}
