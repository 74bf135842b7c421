// Stand-in for the Unity engine's coroutines (not the engine): Coroutine, YieldInstruction, WaitForSeconds and friends; the Engine driver resumes them once per frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;

        // What the coroutine waits for: the frame it last yielded on, and one of the conditions.
        private int yieldFrame;
        private double resumeAt;
        private WWW waitWww;
        private Coroutine waitCoroutine;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // Called by the Engine once per frame, after Update.
        internal void Tick()
        {
            if (done)
            {
                return;
            }
            if (Object.IsNull(owner) || !owner.m_GameObject.activeInHierarchy)
            {
                Stop();
                return;
            }
            if (Time.frameCount <= yieldFrame)
            {
                return;
            }
            if (waitWww != null)
            {
                waitWww.WaitBriefly();
                if (!waitWww.isDone)
                {
                    return;
                }
            }
            if (waitCoroutine != null && !waitCoroutine.done)
            {
                return;
            }
            if (Time.timeExact + 1e-5 < resumeAt)
            {
                return;
            }
            Advance();
        }

        // Runs the enumerator (and nested ones) up to the next yield that waits.
        internal void Advance()
        {
            waitWww = null;
            waitCoroutine = null;
            resumeAt = 0;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Engine.ReportException(owner.GetType().Name + "." + RoutineName(top), ex);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                yieldFrame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds w:
                        resumeAt = Time.timeExact + w.seconds;
                        return;
                    case WWW www:
                        waitWww = www;
                        return;
                    case Coroutine c:
                        waitCoroutine = c;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    // Unity keeps waiting on other yield instructions, such as an AsyncOperation
                    // until it is done; in this stub any value not matched above only delays the
                    // coroutine to the next frame.
                    default:
                        return; // null and anything else: the next frame
                }
            }
        }

        // "<FadeIn>d__5" -> "FadeIn"
        private static string RoutineName(IEnumerator e)
        {
            string n = e.GetType().Name;
            int open = n.IndexOf('<');
            int close = n.IndexOf('>');
            return open >= 0 && close > open ? n.Substring(open + 1, close - open - 1) : n;
        }
    }
}
