// Stand-in for UniRx's MainThreadDispatcher (UniRx library), also driving the DOTween and LeanTween
// stand-ins: a hidden DontDestroyOnLoad runner whose Update calls each registered job once per
// frame until it returns false. Recreated on the first use after it was destroyed (as
// EngineLoop.Reset does), dropping the jobs of the old run.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher _Instance;
        static readonly List<Func<bool>> _Jobs = new List<Func<bool>>();

        /// <summary>Calls job in each frame's Update while it returns true.</summary>
        public static void Add(Func<bool> job)
        {
            if (_Instance == null)
            {
                _Jobs.Clear();
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<MainThreadDispatcher>();
            }
            _Jobs.Add(job);
        }

        /// <summary>The objects whose methods the jobs are.</summary>
        public static IEnumerable<object> Targets => _Jobs.Select(job => job.Target);

        void Update()
        {
            foreach (var job in _Jobs.ToArray())
            {
                bool alive;
                try { alive = job(); }
                catch (Exception e) { alive = false; Debug.LogError(e); }
                if (!alive) _Jobs.Remove(job);
            }
        }
    }
}
