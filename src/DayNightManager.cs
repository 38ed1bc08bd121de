/*
 * Runs the in-game clock. Each frame it advances timeOfDay in hours and wraps it at 24. From that
 * value it drives the ambient colours, the sun's colour and angle, and a skybox blend. It then
 * classifies the hour as day or night and checks a midnight window. Changes are signalled by
 * assigning properties whose setters fire UnityEvents, and for day and night also switch the audio
 * track. Hours and minutes are published through timeChanged every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class DayNightManager : MonoBehaviour
{
    public Light directionalLight;
    public DayNightLightningPreset lightPreset;

    [Space]
    [Range(0, 24)] 
    public float timeOfDay;
    /// <summary>
    /// Real seconds per in-game minute: at 1, an in-game hour lasts 60 real seconds. Zero or less
    /// freezes the clock.
    /// </summary>
    [SerializeField] private float realLifeSecondsTo1InGameMinute = 1f;

    [Header("Buat fade skybox")]
    public float dayStarts;
    public float dayEnds;
    public float nightStarts;
    public float nightEnds;

    [Header("Buat functionality (spawn NPC dll)")]
    public float dayStartsNightEnds;
    public float nightStartsDayEnds;

    #region Night System
    
    private bool _isNight = false;

    /// <summary>
    /// Every assignment fires the day or night event and starts the matching track, even when the
    /// value is unchanged, so Update assigns only when the value differs.
    /// </summary>
    public bool IsNight { 
        get => _isNight;
        set
        {
            _isNight = value;
        
            if (_isNight)
            {
                OnNightStartEvent?.Invoke();
                Singleton<AudioManager>.Instance.PlayAudio("nightambience");
            }
            else
            {
                OnDayStartEvent?.Invoke();
                Singleton<AudioManager>.Instance.PlayAudio("bgm");
            }
        }
    }
    
    public UnityEvent OnDayStartEvent;
    public UnityEvent OnNightStartEvent;

    #endregion
    
    [Header("Midnight")]
    [HideInInspector] public UnityEvent OnMidnightStartEvent;
    [HideInInspector] public UnityEvent OnMidnightDoneEvent;
    /// <summary>
    /// The midnight window runs from _startMidnight, which stays at its default 0 here, to hour 2,
    /// with both ends inclusive.
    /// </summary>
    private float _endMidnight = 2;
    private float _startMidnight;
    private bool _isMidnight;

    /// <summary>
    /// Same pattern as IsNight: every assignment fires an event, so callers compare the value
    /// first.
    /// </summary>
    public bool IsMidnight {
        get => _isMidnight;
        set
        {
            _isMidnight = value;
        
            if (_isMidnight)
            {
                OnMidnightStartEvent?.Invoke();
            }
            else
            {
                OnMidnightDoneEvent?.Invoke();
            }
        }
    }

    [Space]
    public UnityEvent<int, int> timeChanged;

    private Vector3 directionalLightRot;
    
    private void Start()
    {
        if (directionalLight != null)
        {
            directionalLightRot = directionalLight.transform.localRotation.eulerAngles;
        }

        // Assigns IsNight unconditionally, so the matching day or night event and track fire once
        // at startup. The midnight state is set only on the night branch.
        if (timeOfDay >= dayStartsNightEnds && timeOfDay < nightStartsDayEnds)
        {
            IsNight = false;
        }
        else if (timeOfDay >= nightStartsDayEnds || timeOfDay < dayStartsNightEnds)
        {
            IsNight = true;

            IsMidnight = timeOfDay >= _startMidnight && timeOfDay <= _endMidnight;
        }
    }

    void Update()
    {
        if (lightPreset == null)
            return;

        #region Update Time & Lightning & Skybox
        if (realLifeSecondsTo1InGameMinute > 0)
        {
            // Converts seconds to hours: with deltaTime 0.02 and a ratio of 1, this adds 0.02 / 1
            // / 60 ≈ 0.00033 hours.
            timeOfDay += Time.deltaTime / realLifeSecondsTo1InGameMinute / 60f;
        }

        // Float modulo wraps past midnight, so 24.01 becomes 0.01 and the clock stays in the range
        // 0 to 24.
        timeOfDay %= 24; 
        UpdateLightning(timeOfDay / 24f);
        #endregion
    
        //Compare timeOfDay value to see if it is day or night
        if (timeOfDay >= dayStartsNightEnds && timeOfDay < nightStartsDayEnds)
        {
            // Day is the half-open range from dayStartsNightEnds up to, but excluding,
            // nightStartsDayEnds.
            if (IsNight)
            {
                IsNight = false;
            }
        }
        else if (timeOfDay >= nightStartsDayEnds || timeOfDay < dayStartsNightEnds)
        {
            if (!IsNight)
            {
                IsNight = true;
            }

            // IsMidnight is updated only inside the night branch, so day-time frames never touch
            // it.
            if (timeOfDay >= _startMidnight && timeOfDay <= _endMidnight)
            {
                if (!IsMidnight)
                {
                    IsMidnight = true;
                }
            }
            else
            {
                if (IsMidnight)
                {
                    IsMidnight = false;
                }
            }
        }

        #region UI Text Update(/timeDisplay)
        int hours = Mathf.FloorToInt(timeOfDay);
        // The minutes come from the fractional hour: 13.75 gives 13 hours and 0.75 × 60 = 45
        // minutes.
        int minutes = Mathf.FloorToInt((timeOfDay - Mathf.FloorToInt(timeOfDay)) * 60);

        // Fires every frame, including frames where the displayed minute has not changed.
        timeChanged?.Invoke(hours, minutes);
        #endregion
    }

    private void UpdateLightning(float timePercent)
    {
        // timePercent runs from 0 to 1 across the day and indexes each gradient directly.
        RenderSettings.ambientSkyColor = lightPreset.ambientSkyColor.Evaluate(timePercent);
        RenderSettings.ambientEquatorColor = lightPreset.ambientEquatorColor.Evaluate(timePercent);

        if (directionalLight != null)
        {
            // Update skybox
            RenderSettings.skybox.SetFloat("_CubemapTransition", DayNightSkyboxMatValue());

            // The skybox, the sun's colour and the sun's rotation are updated only when a
            // directional light is assigned.
            directionalLight.color = lightPreset.directionalLightColor.Evaluate(timePercent);

            // The pitch sweeps a full circle each day: 06:00 (0.25) gives 0, 12:00 gives 90 and
            // 18:00 gives 180. Clamping pins the sun at 0 or 180 through the night, and the other
            // two angles are fixed.
            directionalLightRot = new Vector3((timePercent * 360f) - 90, -47.651f, -20.793f);
            directionalLight.transform.localRotation = Quaternion.Euler(new Vector3(Mathf.Clamp(directionalLightRot.x, 0f, 180f), directionalLightRot.y, directionalLightRot.z));
        }
    }

    private float DayNightSkyboxMatValue()
    {
        // Returns 0 for full day and 1 for full night, with linear fades between. With dayEnds 17
        // and nightStarts 19, hour 18 gives 0.5. The OR branch covers the night span that wraps
        // past 24.
        if (timeOfDay >= dayStarts && timeOfDay <= dayEnds)
        {
            return 0f;
        }
        else if (timeOfDay > dayEnds && timeOfDay < nightStarts)
        {
            return (timeOfDay - dayEnds)/(nightStarts - dayEnds); //fade ke night
        }
        else if (timeOfDay >= nightStarts || timeOfDay <= nightEnds)
        {
            return 1f;
        }
        else
        {
            // Dawn fade: with nightEnds 5 and dayStarts 7, hour 6 gives 1 − 0.5 = 0.5.
            return 1f - (((timeOfDay - nightEnds) / (dayStarts - nightEnds))); //fade ke day
        }
    }
}
