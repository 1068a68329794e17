// Plain stand-in for the Unity engine's audio: clips and sources that keep time but make no sound.

namespace UnityEngine
{
    /// <summary>
    /// A sound: only a name and a length in seconds.
    /// </summary>
    public class AudioClip : Object
    {
        private readonly float _length;

        /// <summary>
        /// Stand-in only: a blank clip of the given name and length.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            _length = length;
        }

        /// <summary>
        /// Length of the clip in seconds.
        /// </summary>
        public float length
        {
            get { return _length; }
        }
    }

    /// <summary>
    /// Plays a clip: isPlaying holds for the clip's length (divided by pitch), measured with Time.time.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _pitch = 1f;
        private bool _playing;
        private float _offset;
        private float _anchor;

        public float volume = 1f;
        public float pan;
        public bool loop;

        /// <summary>
        /// Stand-in only: the clip last given to PlayOneShot.
        /// </summary>
        public AudioClip lastOneShot { get; private set; }

        /// <summary>
        /// The clip played by Play; a new clip stops the source.
        /// </summary>
        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if ((object)_clip != value)
                {
                    Stop();
                }
                _clip = value;
            }
        }

        /// <summary>
        /// Playback speed; the clip lasts length / pitch seconds.
        /// </summary>
        public float pitch
        {
            get { return _pitch; }
            set
            {
                Fold();
                _pitch = value;
            }
        }

        /// <summary>
        /// True from Play until the clip's length has passed, for ever when looping.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                Settle();
                return _playing;
            }
        }

        /// <summary>
        /// Playback position in seconds.
        /// </summary>
        public float time
        {
            get
            {
                Settle();
                if (!_playing)
                {
                    return _offset;
                }
                float t = Position();
                if (loop && _clip != null && _clip.length > 0f)
                {
                    t %= _clip.length;
                }
                return t;
            }
            set
            {
                _offset = Mathf.Clamp(value, 0f, _clip != null ? _clip.length : 0f);
                _anchor = Time.time;
            }
        }

        /// <summary>
        /// Plays the clip from the set time, or from the start when already playing.
        /// </summary>
        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            if (isPlaying)
            {
                _offset = 0f;
            }
            _playing = true;
            _anchor = Time.time;
        }

        public void Stop()
        {
            _playing = false;
            _offset = 0f;
        }

        /// <summary>
        /// Plays a clip over the current one; as in Unity it changes neither clip nor isPlaying.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastOneShot = clip;
        }

        protected internal override void OnCloned()
        {
            _playing = false;
            _offset = 0f;
        }

        private float Position()
        {
            return _offset + (Time.time - _anchor) * _pitch;
        }

        private void Fold()
        {
            if (_playing)
            {
                _offset = Position();
                _anchor = Time.time;
            }
        }

        private void Settle()
        {
            if (_playing && !loop && Time.time > _anchor && (_clip == null || Position() >= _clip.length))
            {
                Stop();
            }
        }
    }
}
