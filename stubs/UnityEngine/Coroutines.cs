// Plain stand-in for the Unity engine's yield instructions and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Resumes a coroutine once the given game time has passed.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Resumes a coroutine after this frame's OnGUI.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine: a stack of nested enumerators and what the top one waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal float ResumeAt;
        internal bool AtEndOfFrame;
        internal Coroutine WaitingFor;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            MethodName = methodName;
            Stack.Push(routine);
        }

        /// <summary>
        /// Runs the coroutine until it yields something to wait for, or ends.
        /// </summary>
        internal void Step()
        {
            AtEndOfFrame = false;
            WaitingFor = null;
            ResumeAt = 0;
            while (!Done && Stack.Count > 0)
            {
                IEnumerator top = Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    break;
                }
                if (Done)
                {
                    break;
                }
                if (!more)
                {
                    Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    ResumeAt = Time.time + wait.Seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    AtEndOfFrame = true;
                }
                else if (current is Coroutine other)
                {
                    WaitingFor = other;
                }
                return;
            }
            Done = true;
        }

        /// <summary>
        /// Whether the coroutine may go on in the normal (after Update) step of this frame.
        /// </summary>
        internal bool Ready
        {
            get
            {
                if (Done || AtEndOfFrame)
                {
                    return false;
                }
                if (WaitingFor != null)
                {
                    return WaitingFor.Done;
                }
                return Time.time >= ResumeAt;
            }
        }
    }
}
