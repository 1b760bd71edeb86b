// Stand-in for UnityEngine.Coroutine and the yield instructions (engine stand-in): a coroutine resumes after a frame,
// after scaled seconds, at the end of the frame, when a nested routine, coroutine or async operation is done,
// or while a custom instruction keeps waiting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeTime;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done { get; private set; }
        internal bool AtEndOfFrame { get; private set; }
        internal int LastFrame { get; private set; }

        internal bool WaitsOnLoad
        {
            get { return !Done && waitingFor is AsyncOperation; }
        }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
        }

        bool Waiting()
        {
            if (waitingFor == null)
                return false;
            if (waitingFor is WaitForSeconds)
                return Time.time < resumeTime;
            Coroutine co = waitingFor as Coroutine;
            if (co != null)
                return !co.Done;
            AsyncOperation op = waitingFor as AsyncOperation;
            if (op != null)
                return !op.isDone;
            CustomYieldInstruction custom = waitingFor as CustomYieldInstruction;
            if (custom != null)
                return custom.keepWaiting;
            return false;
        }

        internal void Step()
        {
            if (Done || Waiting())
                return;
            LastFrame = PlayerLoop.FrameCount;
            AtEndOfFrame = false;
            waitingFor = null;
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Done = true;
                    continue;
                }
                object current = top.Current;
                if (current is CustomYieldInstruction || current is Coroutine || current is AsyncOperation)
                {
                    waitingFor = current;
                    if (!Waiting())
                        continue;
                    return;
                }
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds)
                    resumeTime = Time.time + ((WaitForSeconds)current).Seconds;
                else if (current is WaitForEndOfFrame)
                    AtEndOfFrame = true;
                waitingFor = current;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// No completed event or priority here, unlike Unity's AsyncOperation, which has both.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        float progressValue;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1f : progressValue; }
            internal set { progressValue = value; }
        }

        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            done = true;
        }
    }
}
