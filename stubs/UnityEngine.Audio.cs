// Stand-in for the engine's audio types (AudioSource, AudioClip). No sound is made; plays are recorded.
namespace UnityEngine
{
    /// <summary>Host placeholder: <c>new AudioClip { name = "..." }</c>.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Records what it plays in <see cref="lastPlayed"/> and <see cref="playCount"/>. A disabled or inactive
    /// source, or one without a clip, plays nothing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;

        private bool _playing;
        private bool _paused;

        /// <summary>The clip of the latest Play or PlayOneShot (host-readable).</summary>
        public AudioClip lastPlayed { get; private set; }
        /// <summary>How many clips Play and PlayOneShot have played (host-readable).</summary>
        public int playCount { get; private set; }

        /// <summary>True after Play until Stop or Pause, while the source is enabled on an active object.</summary>
        public bool isPlaying => _playing && !_paused && isActiveAndEnabled;

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null)
            {
                return;
            }
            _playing = true;
            _paused = false;
            Record(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (isActiveAndEnabled && clip != null)
            {
                Record(clip);
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            _paused = _playing;
        }

        public void UnPause()
        {
            _paused = false;
        }

        private void Record(AudioClip played)
        {
            lastPlayed = played;
            playCount++;
        }
    }
}
