// Plain stand-in for the Unity engine's Object: names, identity, Destroy, Instantiate and lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base class of everything the engine holds. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        private string _name = "";
        internal bool _destroyed;

        /// <summary>
        /// The object's name.
        /// </summary>
        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string ToString()
        {
            // Unity writes the full type name, such as UnityEngine.Transform, where this stub
            // writes only the short name.
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>
        /// Destroys the object at the end of this frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// Destroys the object once t seconds have passed, at the end of that frame.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                PlayerLoop.DestroyLater(obj, Time.time + t);
            }
        }

        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return CloneObject(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)CloneObject(original, null, null);
        }

        private static Object CloneObject(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object not on a GameObject is copied shallowly with MemberwiseClone, so
                // reference fields stay shared and the name stays the same. Unity instead copies
                // the object's serialized data and adds "(Clone)" to the name.
                Object copy = (Object)original.MemberwiseClone();
                copy._id = ++_nextId;
                return copy;
            }
            GameObject clone = GameObject.CloneHierarchy(source, position, rotation);
            if (original is Component component)
            {
                int index = source.Components.IndexOf(component);
                return clone.Components[index];
            }
            return clone;
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Every component of the type on an active object of the scene.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.SceneObjects.ToArray())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.Components)
                {
                    if (type.IsInstanceOfType(c) && c != null)
                    {
                        found.Add(c);
                    }
                }
            }
            Array typed = Array.CreateInstance(type, found.Count);
            Array.Copy(found.ToArray(), typed, found.Count);
            return (Object[])typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return FindObjectsOfType(type);
        }
    }
}
