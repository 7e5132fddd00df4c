// Stand-in for Unity's ParticleSystem: plays for one second of scaled frame time (a looping one until stopped); stop action Destroy removes the object.
using System.Collections.Generic;
using StubEngine;

namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None,
        Destroy
    }

    /// <summary>
    /// Every system plays on awake: it starts at the first frame its object is active in the
    /// hierarchy, and again after its object was deactivated (which stops it). It stops when its
    /// one-second duration has run (a looping one plays on), or at once on Stop; then the stop action Destroy destroys its object.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// A handle: writing through a copy changes the system.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public ParticleSystemStopAction stopAction
            {
                get => system.m_StopAction;
                set => system.m_StopAction = value;
            }
        }

        private const float Duration = 1f;

        [SerializeField] private ParticleSystemStopAction m_StopAction;
        [SerializeField] private bool m_Looping;

        private bool awoken;
        private bool playing;
        private float elapsed;

        private static readonly List<ParticleSystem> all = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Engine.OnFrame += Tick;
        }

        public ParticleSystem()
        {
            all.Add(this);
        }

        public MainModule main => new MainModule(this);

        public bool isPlaying => playing;

        public float time
        {
            get => elapsed;
            set => elapsed = value;
        }

        /// <summary>
        /// Plays this system and its children.
        /// </summary>
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.awoken = true;
                ps.playing = true;
            }
        }

        /// <summary>
        /// Stops this system and its children.
        /// </summary>
        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.awoken = true;
                if (ps.playing)
                {
                    ps.Finish();
                }
            }
        }

        private void Finish()
        {
            playing = false;
            elapsed = 0f;
            if (m_StopAction == ParticleSystemStopAction.Destroy)
            {
                Destroy(gameObject);
            }
        }

        private static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (ParticleSystem ps in all.ToArray())
            {
                if (ps == null)
                {
                    all.Remove(ps);
                    continue;
                }
                if (ps.gameObject == null)
                {
                    continue;
                }
                if (!ps.gameObject.activeInHierarchy)
                {
                    ps.awoken = false;
                    ps.playing = false;
                    ps.elapsed = 0f;
                    continue;
                }
                if (!ps.awoken)
                {
                    ps.awoken = true;
                    ps.playing = true;
                    continue;
                }
                if (ps.playing)
                {
                    ps.elapsed += deltaTime;
                    if (ps.elapsed >= Duration && ps.m_Looping)
                    {
                        ps.elapsed -= Duration;
                    }
                    else if (ps.elapsed >= Duration)
                    {
                        ps.Finish();
                    }
                }
            }
        }
    }
}
