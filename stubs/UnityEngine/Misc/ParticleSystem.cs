// Part of the stand-in of the Unity engine: ParticleSystem (main settings kept; no particles are made or drawn).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // A view on the system's main settings: writing through it changes the system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } }

            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }

            public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] float m_SimulationSpeed = 1f;

        public MainModule main { get { return new MainModule(this); } }

        // Nothing is drawn, so playing shows nothing and stopping has nothing to end.
        public void Play() { }

        public void Stop() { }
    }
}
