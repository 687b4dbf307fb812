// Stand-in for the Unity engine: coroutines and what they may yield (null, WaitForSeconds,
// CustomYieldInstruction, a nested IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    // Returned by calls whose result the scripts never look at.
    public class AsyncOperation { }

    // A running coroutine: a stack of enumerators (nested IEnumerators run as sub-coroutines)
    // and what the top one waits for.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        int waitFrame;
        double waitUntil = double.NegativeInfinity;
        CustomYieldInstruction waitCustom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal bool Ready()
        {
            try
            {
                if (waitCustom != null) return !waitCustom.keepWaiting;
                return Time.frameCount > waitFrame && Time.s_Time + Scene.Eps >= waitUntil;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
                return false;
            }
        }

        // Runs the coroutine up to its next yield that waits (or to its end).
        internal void Step()
        {
            waitCustom = null;
            waitUntil = double.NegativeInfinity;
            try
            {
                while (!done)
                {
                    if (stack.Count == 0) { done = true; return; }
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (done) return;
                    if (Wait(top.Current)) return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
            }
        }

        // Sets what to wait for; false when the coroutine may go on at once.
        bool Wait(object yielded)
        {
            waitFrame = Time.frameCount;
            switch (yielded)
            {
                case WaitForSeconds w:
                    waitUntil = Time.s_Time + w.m_Seconds;
                    return true;
                case CustomYieldInstruction custom:
                    if (!custom.keepWaiting) return false;
                    waitCustom = custom;
                    return true;
                case IEnumerator nested:
                    stack.Push(nested);
                    return false;
                default:
                    return true;    // null or anything else: resume next frame
            }
        }
    }
}
