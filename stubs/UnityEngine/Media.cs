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
    }

    public class Animator : Behaviour
    {
        private string state;
        private Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>The state last played (stand-in only; null before any Play).</summary>
        public string CurrentState => state;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state };

        public void SetInteger(string name, int value) => ints[name] = value;
    }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }

        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            playing = true;
        }

        public void Pause() => playing = false;

        public void Stop()
        {
            playing = false;
            time = 0f;
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private double playUntil;

        /// <summary>Stand-in only: seconds a play lasts (default 1).</summary>
        public float duration { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying =>
            playing && gameObject.activeInHierarchy && (loop || Time.timeExact + 1e-5 < playUntil);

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

        // Plays when its object becomes active.
        private void OnEnable()
        {
            Play(false);
        }
    }
}
