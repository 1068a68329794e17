// Plain stand-in for the Unity engine's legacy Animation: states that keep time but move nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    /// <summary>
    /// An animation: only a name and a length in seconds.
    /// </summary>
    public class AnimationClip : Object
    {
        /// <summary>
        /// Stand-in only: a blank clip of the given name and length.
        /// </summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }

        public WrapMode wrapMode { get; set; }
    }

    /// <summary>
    /// One clip in an Animation. Its time runs with Time.time times speed while it plays; a Once or
    /// Clamp state stops and rewinds once its time passes its length.
    /// </summary>
    public class AnimationState
    {
        internal Animation _owner;
        private bool _enabled;
        private float _time;
        private float _anchor;
        private float _speed = 1f;

        public string name;
        public AnimationClip clip;
        public WrapMode wrapMode;
        public int layer;

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float speed
        {
            get { return _speed; }
            set
            {
                Fold();
                _speed = value;
            }
        }

        /// <summary>
        /// Seconds into the clip; it keeps growing past the length for looping modes.
        /// </summary>
        public float time
        {
            get
            {
                Settle();
                return _enabled ? Position() : _time;
            }
            set
            {
                _time = value;
                _anchor = Time.time;
            }
        }

        /// <summary>
        /// True while the state plays.
        /// </summary>
        public bool enabled
        {
            get
            {
                Settle();
                return _enabled;
            }
            set
            {
                Settle();
                if (value == _enabled)
                {
                    return;
                }
                Fold();
                _enabled = value;
                _anchor = Time.time;
            }
        }

        internal void Stop()
        {
            _enabled = false;
            _time = 0f;
        }

        internal AnimationState Copy(Animation owner)
        {
            AnimationState copy = (AnimationState)MemberwiseClone();
            copy._owner = owner;
            copy.Stop();
            return copy;
        }

        private WrapMode EffectiveWrap()
        {
            if (wrapMode != WrapMode.Default)
            {
                return wrapMode;
            }
            if (clip != null && clip.wrapMode != WrapMode.Default)
            {
                return clip.wrapMode;
            }
            return _owner != null ? _owner.wrapMode : WrapMode.Default;
        }

        private float Position()
        {
            return _time + (Time.time - _anchor) * _speed;
        }

        private void Fold()
        {
            if (_enabled)
            {
                _time = Position();
                _anchor = Time.time;
            }
        }

        private void Settle()
        {
            // A state played this frame plays at least until the next; a speed set every frame does not hold it.
            if (!_enabled || (Time.time <= _anchor && _time <= 0f))
            {
                return;
            }
            WrapMode wrap = EffectiveWrap();
            if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever)
            {
                return;
            }
            float t = Position();
            if (_speed >= 0f ? t >= length : t <= 0f)
            {
                Stop();
            }
        }
    }

    /// <summary>
    /// Plays clips by name. The host and tests give it clips with AddClip (and clip for the default one).
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> _states = new List<AnimationState>();

        /// <summary>
        /// The default clip, played by Play().
        /// </summary>
        public AnimationClip clip;

        /// <summary>
        /// Wrap mode of states whose own and whose clip's modes are Default.
        /// </summary>
        public WrapMode wrapMode;

        /// <summary>
        /// The state of that name, or null.
        /// </summary>
        public AnimationState this[string name]
        {
            get { return _states.Find(s => s.name == name); }
        }

        /// <summary>
        /// True while any state plays.
        /// </summary>
        public bool isPlaying
        {
            get { return _states.Exists(s => s.enabled); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState { name = newName, clip = clip, _owner = this });
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        /// <summary>
        /// Plays the default clip.
        /// </summary>
        public bool Play(PlayMode mode = PlayMode.StopSameLayer)
        {
            if (clip == null)
            {
                return false;
            }
            AnimationState state = _states.Find(s => s.clip == clip) ?? this[clip.name];
            if (state == null)
            {
                AddClip(clip, clip.name);
                state = this[clip.name];
            }
            return Play(state.name, mode);
        }

        /// <summary>
        /// Stops the other states and plays this one from its time; a playing state goes on without rewinding.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in _states)
            {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
                {
                    other.Stop();
                }
            }
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// As Play: the stand-in does not fade.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
        }

        /// <summary>
        /// Stops and rewinds every state.
        /// </summary>
        public void Stop()
        {
            _states.ForEach(s => s.Stop());
        }

        public IEnumerator GetEnumerator()
        {
            return _states.ToArray().GetEnumerator();
        }

        protected internal override void OnCloned()
        {
            _states = _states.ConvertAll(s => s.Copy(this));
        }
    }
}
