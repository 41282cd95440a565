// Stand-in for UnityEngine.ParticleSystem (engine component): keeps play/pause/stop state and playback time (advancing with Time.time while playing); emits and draws no particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }

        State m_State = State.Stopped;
        float m_Time;          // time when last paused/stopped, or at m_Since while playing
        float m_Since;         // Time.time when playback last resumed

        /// <summary>Settings of the main module; a view onto the system like the engine's struct.</summary>
        public struct MainModule
        {
            internal ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
        }

        internal bool m_PlayOnAwake = true;
        internal float m_Duration = 5f;
        internal bool m_Loop = true;

        /// <summary>A copy made by Instantiate keeps the settings and starts stopped.</summary>
        internal override void ResetForCopy(GameObject owner)
        {
            base.ResetForCopy(owner);
            Stop();
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return m_State == State.Playing; } }
        public bool isPaused { get { return m_State == State.Paused; } }

        /// <summary>Playback position in seconds: wraps at duration when looping, else holds there.</summary>
        public float time
        {
            get
            {
                float t = m_State == State.Playing ? m_Time + (Time.time - m_Since) : m_Time;
                if (m_Duration <= 0f) return 0f;
                return m_Loop ? t % m_Duration : Mathf.Min(t, m_Duration);
            }
            set { m_Time = value; m_Since = Time.time; }
        }

        public void Play()
        {
            if (m_State == State.Playing) return;
            if (m_State == State.Stopped) m_Time = 0f;
            m_Since = Time.time;
            m_State = State.Playing;
        }

        public void Pause()
        {
            if (m_State != State.Playing) return;
            m_Time = time;
            m_State = State.Paused;
        }

        public void Stop()
        {
            m_Time = 0f;
            m_State = State.Stopped;
        }

        /// <summary>Fast-forwards by t seconds (from 0 when restart) and leaves the system paused, like the engine.</summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            m_Time = (restart ? 0f : time) + t;
            m_State = State.Paused;
        }
    }
}
