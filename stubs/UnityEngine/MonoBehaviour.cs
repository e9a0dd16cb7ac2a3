// Stand-in for UnityEngine.MonoBehaviour: coroutines, Invoke and the script messages the engine loop sends.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Engine.InvokeMethod(this, methodName, value, value != null);
            return r is IEnumerator ? StartRoutine((IEnumerator)r, methodName) : null;
        }

        internal Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            Engine.Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.Coroutines.Where(c => c.owner == this && c.methodName == methodName)) c.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.Coroutines.Where(c => c.owner == this && c.routine == routine)) c.done = true;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.time + time, -1f)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { Engine.Invokes.RemoveAll(i => i.owner == this); }

        public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal bool endOfFrame;
        internal int frame;
        internal float resumeAt;
        internal Func<bool> waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFramePass)
        {
            if (done) return false;
            if (endOfFrame) return endOfFramePass;
            if (endOfFramePass || frame >= Time.frameCount) return false;
            if (waitUntil != null && !waitUntil()) return false;
            return Time.time >= resumeAt;
        }

        internal void Step()
        {
            endOfFrame = false;
            waitUntil = null;
            resumeAt = 0f;
            frame = Time.frameCount;
            while (!done)
            {
                if (owner.destroyed || stack.Count == 0)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                // WaitForFixedUpdate, null and any other value not handled here only wait one
                // frame, while Unity resumes after WaitForFixedUpdate only once the next physics
                // step has run.
                if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else if (y is Coroutine) { Coroutine other = (Coroutine)y; waitUntil = () => other.done; }
                else if (y is WWW) { WWW w = (WWW)y; waitUntil = () => w.isDone; }
                else if (y is AsyncOperation) { AsyncOperation op = (AsyncOperation)y; waitUntil = () => op.isDone; }
                return;
            }
        }
    }
}
