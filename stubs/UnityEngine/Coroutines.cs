// Stand-in for Unity (UnityEngine): not the engine; coroutines and the yield instructions, resumed by EngineLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    /// <summary>
    /// Unity also provides WaitWhile, WaitForSecondsRealtime and WaitForFixedUpdate, and none of
    /// them exist in this stub.
    /// </summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : progressValue;
        /// <summary>
        /// Here the value is only stored, and Finish sets isDone without reading it. In Unity, a
        /// false value holds progress at 0.9 and keeps isDone false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { isDone = true; progressValue = 1f; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Custom, Routine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal bool done;
        internal Wait wait;
        object waitOn;
        float until;
        int yieldFrame;
        long yieldTick;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName; Root = routine;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); }

        // a coroutine waiting on this one (yield return StartCoroutine(...)) goes on in the same frame, as in Unity
        void Finish()
        {
            done = true;
            foreach (var c in EngineLoop.coroutines.ToArray())
                if (c.wait == Wait.Routine && c.waitOn == this && !c.done) c.Advance();
        }

        // Whether this coroutine may resume in the given pass of the frame.
        internal bool Ready(Wait pass)
        {
            if (done) return false;
            bool laterFrame = Time.frameCount > yieldFrame;
            switch (wait)
            {
                case Wait.NextFrame: return pass == Wait.NextFrame && laterFrame;
                case Wait.Seconds: return pass == Wait.NextFrame && laterFrame && Time.time >= until;
                case Wait.Custom: return pass == Wait.NextFrame && laterFrame && !((CustomYieldInstruction)waitOn).keepWaiting;
                case Wait.Routine: return pass == Wait.NextFrame && ((Coroutine)waitOn).done;
                case Wait.Operation: return pass == Wait.NextFrame && ((AsyncOperation)waitOn).isDone;
                case Wait.EndOfFrame: return pass == Wait.EndOfFrame && yieldTick < EngineLoop.passTick;
                default: return false;
            }
        }

        // Runs the routine until its next yield (nested IEnumerators run inside this coroutine).
        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, owner); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var y = top.Current;
                yieldFrame = Time.frameCount;
                yieldTick = EngineLoop.passTick;
                waitOn = y;
                switch (y)
                {
                    case CustomYieldInstruction _: wait = Wait.Custom; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds s: wait = Wait.Seconds; until = Time.time + s.seconds; return;
                    case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                    case Coroutine c: wait = c.done ? Wait.NextFrame : Wait.Routine; return;
                    case AsyncOperation op: wait = Wait.Operation; return;
                    default: wait = Wait.NextFrame; return;
                }
            }
        }
    }
}
