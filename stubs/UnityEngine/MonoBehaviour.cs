// Plain stand-in for the Unity engine's MonoBehaviour: coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base class of the game's scripts. The player loop calls their messages by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal List<Coroutine> Coroutines = new List<Coroutine>();
        internal List<PlayerLoop.Invocation> Invocations = new List<PlayerLoop.Invocation>();

        protected internal override void OnCloned()
        {
            Coroutines = new List<Coroutine>();
            Invocations = new List<PlayerLoop.Invocation>();
            _awoken = false;
            _started = false;
        }

        /// <summary>
        /// Starts a coroutine: it runs at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Begin(routine, null);
        }

        /// <summary>
        /// Starts the coroutine method of this name, with at most one argument.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = PlayerLoop.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null : new[] { PlayerLoop.Convert(value, parameters[0].ParameterType) };
            return Begin((IEnumerator)method.Invoke(this, args), methodName);
        }

        private Coroutine Begin(IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(this, routine, methodName);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.Done = true;
                return c;
            }
            Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (c.MethodName == methodName)
                {
                    c.Done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutines)
            {
                c.Done = true;
            }
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invocations.Add(new PlayerLoop.Invocation { MethodName = methodName, At = Time.time + time, Repeat = repeatRate });
        }
    }
}
