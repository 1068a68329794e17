// Plain stand-in for the Unity engine's GameObject: components, tags, activation, messages and lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>
    /// An object of the scene: a Transform and the components added to it.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every object of the scene (prefabs left out), in the order they were made.
        /// </summary>
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        private bool _isPrefab;

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            Components.Add(new Transform { _gameObject = this });
            SceneObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Stand-in only: a prefab is kept out of the scene (no messages, not found) and serves Instantiate.
        /// </summary>
        public bool isPrefab
        {
            get { return _isPrefab; }
            set
            {
                _isPrefab = value;
                if (value)
                {
                    SceneObjects.Remove(this);
                }
                else if (!SceneObjects.Contains(this))
                {
                    SceneObjects.Add(this);
                }
            }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf || _isPrefab)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                PlayerLoop.Activated(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                PlayerLoop.Deactivated(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            c.name = name;
            Components.Add(c);
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            if (activeInHierarchy)
            {
                PlayerLoop.Added(c);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c != null);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return Components.Where(c => type.IsInstanceOfType(c) && c != null).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in transform.AllChildren())
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public Animation animation { get { return GetComponent<Animation>(); } }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        /// <summary>
        /// Calls the method on every MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in Components.ToArray())
                {
                    if (c is MonoBehaviour mb && c != null)
                    {
                        received |= PlayerLoop.Call(mb, methodName, value, true);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The active object with this name, or a path such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in SceneObjects.ToArray())
                {
                    if (root.name == parts[0] && root.transform.parent == null && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            return SceneObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return SceneObjects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return SceneObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            if (activeInHierarchy)
            {
                PlayerLoop.Deactivated(this);
            }
            foreach (Component c in Components)
            {
                c._destroyed = true;
            }
            _destroyed = true;
            Transform parent = transform.parent;
            if ((object)parent != null)
            {
                parent.Children.Remove(transform);
            }
            SceneObjects.Remove(this);
        }

        /// <summary>
        /// Copies the object, its children and their components with their field values. References into the
        /// copied hierarchy are pointed at the copies.
        /// </summary>
        internal static GameObject CloneHierarchy(GameObject source, Vector3? position, Quaternion? rotation)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = PlayerLoop.Loading;
            PlayerLoop.Loading = true;
            GameObject clone = CopyShallow(source, map, null);
            foreach (object copy in map.Values.ToArray())
            {
                if (copy is Component c)
                {
                    Remap(c, map);
                }
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            PlayerLoop.Loading = wasLoading;
            if (!wasLoading)
            {
                PlayerLoop.AwakeDeferred();
            }
            return clone;
        }

        private static GameObject CopyShallow(GameObject source, Dictionary<object, object> map, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            Transform t = copy.transform;
            t.CopyLocal(source.transform);
            map[source.transform] = t;
            if (parent != null)
            {
                t._parent = parent;
                parent.Children.Add(t);
            }
            foreach (Component c in source.Components.Skip(1))
            {
                Component cc = (Component)c.CloneMembers();
                cc._gameObject = copy;
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
            {
                CopyShallow(child.gameObject, map, t);
            }
            if (copy.activeInHierarchy)
            {
                foreach (Component cc in copy.Components.Skip(1))
                {
                    PlayerLoop.Added(cc);
                }
            }
            return copy;
        }

        private static void Remap(Component c, Dictionary<object, object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields that hold a copied object directly, or arrays of them, are
                    // repointed. A List, or a class or struct instance, that holds references into
                    // the copied hierarchy keeps pointing at the originals, unlike Unity's
                    // Instantiate, which also remaps references inside serialized lists and nested
                    // serializable data.
                    if (f.Name == "_gameObject" || f.FieldType.IsValueType)
                    {
                        continue;
                    }
                    object value = f.GetValue(c);
                    if (value != null && map.TryGetValue(value, out object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                    else if (value is Array array && array.Length > 0 && !(value is string))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            object item = copy.GetValue(i);
                            if (item != null && map.TryGetValue(item, out object mappedItem))
                            {
                                copy.SetValue(mappedItem, i);
                            }
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
            c.OnCloned();
        }
    }
}
