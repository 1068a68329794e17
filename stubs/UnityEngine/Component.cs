// Plain stand-in for the Unity engine's Component and Behaviour.
namespace UnityEngine
{
    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                base.name = value;
            }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        internal object CloneMembers()
        {
            Component copy = (Component)MemberwiseClone();
            copy._destroyed = false;
            return copy;
        }

        /// <summary>
        /// Stand-in only: called on a copy made by Instantiate, once its references are remapped.
        /// </summary>
        protected internal virtual void OnCloned()
        {
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public Animation animation { get { return GetComponent<Animation>(); } }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        internal override void DestroyNow()
        {
            // Unity refuses to destroy a Transform and logs an error; this stub destroys the whole
            // GameObject instead.
            if (this is Transform)
            {
                _gameObject.DestroyNow();
                return;
            }
            if (!_destroyed && _gameObject.activeInHierarchy && this is MonoBehaviour mb)
            {
                PlayerLoop.Removed(mb);
            }
            _destroyed = true;
            _gameObject.Components.Remove(this);
        }
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && _gameObject != null && _gameObject.activeInHierarchy)
                {
                    PlayerLoop.EnabledChanged(mb);
                }
            }
        }
    }
}
