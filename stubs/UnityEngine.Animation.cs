// Stand-in for the engine's animation types (Animator, ParticleSystem). Nothing is animated; the host reads the
// stored parameters and calls animation events itself.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters scripts set. A trigger stays set until ResetTrigger.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public void SetInteger(string name, int value) { _ints[name] = value; }
        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }

        public bool GetBool(string name) { bool v; return _bools.TryGetValue(name, out v) && v; }
        public float GetFloat(string name) { float v; return _floats.TryGetValue(name, out v) ? v : 0f; }
        public int GetInteger(string name) { int v; return _ints.TryGetValue(name, out v) ? v : 0; }
        /// <summary>Whether the trigger is set (host-readable).</summary>
        public bool GetTrigger(string name) { return _triggers.Contains(name); }
    }

    /// <summary>Emits nothing; it only knows whether it is playing.</summary>
    public class ParticleSystem : Component
    {
        private bool _playing;

        public bool isPlaying => _playing;

        /// <summary>Also plays the particle systems below it, as the engine does.</summary>
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._playing = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._playing = false;
            }
        }
    }
}

// Declared only so that `using UnityEngine.Playables;` in the game compiles; none of its types is used.
namespace UnityEngine.Playables
{
}
