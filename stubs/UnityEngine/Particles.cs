// Plain stand-in for the Unity engine's particles: emitters and systems hold their values, nothing is drawn.

namespace UnityEngine
{
    /// <summary>
    /// One particle of a ParticleEmitter.
    /// </summary>
    public struct Particle
    {
        public Vector3 position;
        public float energy;
        public float startEnergy;
        public float size;
        public Color color;
    }

    /// <summary>
    /// The 3.x particle emitter: particles are added by Emit and set by the caller; they never expire.
    /// </summary>
    public class ParticleEmitter : Component
    {
        private Particle[] _particles = new Particle[0];

        public bool emit = true;
        public float minSize = 0.1f;
        public float maxSize = 0.1f;
        public float maxEnergy = 3f;
        public float maxEmission = 50f;

        /// <summary>
        /// A copy of the particles, as in Unity; set replaces them.
        /// </summary>
        public Particle[] particles
        {
            get { return (Particle[])_particles.Clone(); }
            set { _particles = value != null ? (Particle[])value.Clone() : new Particle[0]; }
        }

        public int particleCount
        {
            get { return _particles.Length; }
        }

        /// <summary>
        /// Adds count particles at the emitter's position.
        /// </summary>
        public void Emit(int count)
        {
            Particle[] all = new Particle[_particles.Length + count];
            _particles.CopyTo(all, 0);
            for (int i = _particles.Length; i < all.Length; i++)
            {
                all[i].position = transform.position;
                all[i].energy = maxEnergy;
                all[i].startEnergy = maxEnergy;
                all[i].size = minSize;
                all[i].color = Color.white;
            }
            _particles = all;
        }
    }

    /// <summary>
    /// The Shuriken particle system: playing is held; a system that does not loop stops after its duration.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _started;

        public bool enableEmission = true;
        public float emissionRate = 10f;
        public bool loop = true;
        public float duration = 5f;

        public bool isPlaying
        {
            get { return _playing && (loop || Time.time - _started < duration); }
        }

        public void Play(bool withChildren = true)
        {
            if (!isPlaying)
            {
                _started = Time.time;
            }
            _playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            _playing = false;
        }

        protected internal override void OnCloned()
        {
            _playing = false;
        }
    }
}
