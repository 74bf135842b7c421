// Stand-in for the Unity engine's Animator, AudioSource and ParticleSystem (not the engine): they keep their state and values; nothing is animated, heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;

        // "State" or "Layer.State".
        public bool IsName(string name) =>
            stateName != null && (stateName == name || name.EndsWith("." + stateName));

        public int fullPathHash => Animator.StringToHash(stateName ?? "");
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public float normalizedTime => 0f;
        public float length => 1f;
    }

    public class Animator : Behaviour
    {
        private string state;
        private Dictionary<string, int> ints = new Dictionary<string, int>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private HashSet<string> triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        /// <summary>The state last played (stand-in only; null before any Play).</summary>
        public string CurrentState => state;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state };

        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>Stand-in only: whether a trigger was set and not reset.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);

        public static int StringToHash(string name) => name.GetHashCode();
    }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }

        /// <summary>Stand-in only: the clips given to PlayOneShot, in order.</summary>
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            playing = true;
        }

        public void Pause() => playing = false;
        public void UnPause() => playing = true;

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                OneShots.Add(clip);
            }
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private double playUntil;

        /// <summary>Stand-in only: seconds a play lasts (default 1).</summary>
        public float duration { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying =>
            playing && gameObject.activeInHierarchy && (loop || Time.timeExact + 1e-5 < playUntil);

        public bool isStopped => !isPlaying;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            playing = true;
            playUntil = Time.timeExact + duration;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                    {
                        child.Play(false);
                    }
                }
            }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                    {
                        child.Stop(false);
                    }
                }
            }
        }

        public void Clear()
        {
        }

        // Plays when its object becomes active.
        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play(false);
            }
        }
    }
}
