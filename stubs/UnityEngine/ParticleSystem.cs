// Stand-in for UnityEngine.ParticleSystem (engine stand-in): no particle is simulated or drawn; the system keeps
// its settings, including the members obsolete since Unity 5.5 that the game calls.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        float m_Duration = 5f;
        [SerializeField]
        float m_StartRotation;
        [SerializeField]
        MinMaxCurve m_EmissionRate = new MinMaxCurve(10f);

        [Obsolete("duration property is deprecated. Use main.duration instead.")]
        public float duration
        {
            get { return m_Duration; }
        }

        // The playback position in seconds; nothing plays here.
        public float time
        {
            get { return 0f; }
        }

        [Obsolete("startRotation property is deprecated. Use main.startRotation instead.")]
        public float startRotation
        {
            get { return m_StartRotation; }
            set { m_StartRotation = value; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // A view on the system's emission settings, as in Unity: setting through a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate
            {
                get { return system.m_EmissionRate; }
                set { system.m_EmissionRate = value; }
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField]
            float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMax = constant;
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
            }
        }
    }
}
