// Stand-in for UnityEngine's coroutine types (Unity engine): YieldInstruction, Coroutine,
// WaitForSeconds, CustomYieldInstruction. A routine resumes once per frame after Update; a yielded
// IEnumerator (CustomYieldInstruction included) runs nested, a yielded Coroutine waits for its end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly int _frame;
        internal bool _done;
        object _wait;
        float _waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _frame = EngineLoop.Frame;
            _stack.Push(routine);
        }

        /// <summary>One frame's turn: resumes unless still waiting.</summary>
        internal void Tick()
        {
            if (_done) return;
            if (!_owner || !_owner._gameObject.activeInHierarchy) { _done = true; return; }
            if (_wait is Coroutine c && !c._done) return;
            if (_wait is WaitForSeconds && Time.time < _waitUntil) return;
            Advance();
        }

        void Finish()
        {
            _done = true;
            foreach (var co in EngineLoop.Routines.ToArray()) if (co._wait == this) co.Tick();
        }

        internal void Advance()
        {
            _wait = null;
            while (!_done)
            {
                if (_stack.Count == 0) { Finish(); return; }
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    // The exception is written only to Console.Error, not passed to
                    // Debug.LogException as in Unity, though the routine still stops as Unity's
                    // does.
                    Console.Error.WriteLine($"Exception in a coroutine of {_owner.GetType().Name} on '{_owner.name}': {e}");
                    _done = true;
                    return;
                }
                if (_done) return;
                if (!moved) { _stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = y;
                if (y is WaitForSeconds w) _waitUntil = Time.time + w._seconds;
                return;
            }
        }
    }
}
