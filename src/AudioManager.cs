using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name: SFX as one-shots, BGM as the looping music. Follows the saved
/// BGM and SFX toggles by muting its sources.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    [SerializeField] List<AudioData> _audioDatas = new List<AudioData>();

    [Header("Sources")]
    [SerializeField] AudioSource _sfxSource;
    [SerializeField] AudioSource _bgmSource;

    protected override void Awake()
    {
        base.Awake();

        // Sources the scene did not set are made on this object.
        if (_sfxSource == null)
            _sfxSource = gameObject.AddComponent<AudioSource>();
        if (_bgmSource == null)
            _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.loop = true;
    }

    private void Start()
    {
        SaveLoadDataManager saveLoad = SaveLoadDataManager.Instance;
        MuteBGM(saveLoad.IsBGMOn);
        MuteSFX(saveLoad.IsSFXOn);
        saveLoad.onBGMValueChanged.AddListener(MuteBGM);
        saveLoad.OnSFXValueChanged.AddListener(MuteSFX);
    }

    private void OnDestroy()
    {
        // The save manager outlives scenes, so it must not keep calling a destroyed manager.
        SaveLoadDataManager saveLoad = FindObjectOfType<SaveLoadDataManager>();
        if (saveLoad != null)
        {
            saveLoad.onBGMValueChanged.RemoveListener(MuteBGM);
            saveLoad.OnSFXValueChanged.RemoveListener(MuteSFX);
        }
    }

    /// <summary>
    /// Plays one of the names, picked at random. A BGM entry replaces the music; an unknown name
    /// plays nothing.
    /// </summary>
    public void PlayAudio(params string[] names)
    {
        if (names == null || names.Length == 0)
            return;

        string audioName = names[Random.Range(0, names.Length)];
        AudioData data = _audioDatas.Find(x => x.Name == audioName);
        if (data == null || data.SoundClip == null)
            return;

        if (data.SoundTypeEnum == SoundType.BGM)
        {
            _bgmSource.clip = data.SoundClip;
            _bgmSource.volume = data.Volume;
            _bgmSource.Play();
        }
        else
        {
            _sfxSource.PlayOneShot(data.SoundClip, data.Volume);
        }
    }

    public void PauseBGM()
    {
        _bgmSource.Pause();
    }

    public void ResumeBGM()
    {
        _bgmSource.UnPause();
    }

    void MuteBGM(bool isOn)
    {
        _bgmSource.mute = !isOn;
    }

    void MuteSFX(bool isOn)
    {
        _sfxSource.mute = !isOn;
    }
}
