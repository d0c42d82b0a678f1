// Stand-in for UnityEngine.ParticleSystem (Unity's particle module): plain holder of its module settings (nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only a single constant is held. Unity's MinMaxCurve also has a mode, min and max
            /// constants, and curves.
            /// </summary>
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // Module structs read and write their particle system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool useUnscaledTime
            {
                get { return _system._useUnscaledTime; }
                set { _system._useUnscaledTime = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return _system._rateOverTime; }
                set { _system._rateOverTime = value; }
            }

            public int burstCount
            {
                get { return _system._burstCount; }
                set { _system._burstCount = value; }
            }
        }

        private bool _useUnscaledTime;
        private MinMaxCurve _rateOverTime = 10f;
        private int _burstCount;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // Nothing is emitted, so there is nothing to stop.
        public void Stop()
        {
        }
    }
}
