// Stand-in for UnityEngine.Playables / Timeline (Unity engine): a PlayableDirector that plays the
// clips the host adds (AddClip) by time: OnGraphStart at Play, OnBehaviourPlay when its time
// enters a clip, PrepareFrame/ProcessFrame each frame inside, OnBehaviourPause when it leaves or
// the director pauses, `stopped` once the time passes the duration. Exposed references resolve
// to their default value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public Object defaultValue;

        /// <summary>
        /// The resolver is never read here, whereas Unity first looks the reference's exposed name
        /// up in the given table and falls back to the default value only when no entry is found.
        /// </summary>
        public T Resolve(IExposedPropertyTable resolver) => defaultValue as T;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
    }

    internal sealed class PlayableNode
    {
        internal IPlayableBehaviour Behaviour;
        internal double Time;
    }

    public struct Playable
    {
        internal PlayableNode Node;

        public static Playable Null => default;
    }

    public static class PlayableExtensions
    {
        public static double GetTime(this Playable playable) => playable.Node?.Time ?? 0d;
    }

    public struct PlayableGraph
    {
        internal IExposedPropertyTable Resolver;

        public IExposedPropertyTable GetResolver() => Resolver;
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private PlayableNode _Node;

        /// <summary>
        /// The graph and inputCount are ignored: the node belongs to no graph and has no inputs,
        /// whereas Unity creates the playable inside the given graph with that many input ports.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) =>
            new ScriptPlayable<T> { _Node = new PlayableNode { Behaviour = new T() } };

        public T GetBehaviour() => _Node?.Behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { Node = playable._Node };
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        private class Clip
        {
            public PlayableAsset Asset;
            public double Start, Duration;
            public Playable Playable;
            public bool Active;
            public IPlayableBehaviour Behaviour => Playable.Node?.Behaviour;
        }

        private List<Clip> _Clips = new List<Clip>();
        private double? _Duration;
        private bool _HasGraph;

        public bool playOnAwake = true;
        public PlayState state { get; private set; }
        public double time { get; set; }

        /// <summary>The end of the last clip, unless the host set one.</summary>
        public double duration
        {
            get => _Duration ?? _Clips.Select(c => c.Start + c.Duration).DefaultIfEmpty(0d).Max();
            set => _Duration = value;
        }

        public event Action<PlayableDirector> stopped;

        /// <summary>Host-only: a clip of the timeline, as a track in the timeline asset.</summary>
        public void AddClip(PlayableAsset asset, double start, double duration) =>
            _Clips.Add(new Clip { Asset = asset, Start = start, Duration = duration });

        public void Play()
        {
            if (_HasGraph)
            {
                Resume();
                return;
            }
            _HasGraph = true;
            var graph = new PlayableGraph { Resolver = this };
            foreach (var c in _Clips)
            {
                c.Playable = c.Asset.CreatePlayable(graph, gameObject);
                c.Active = false;
            }
            foreach (var c in _Clips) c.Behaviour?.OnGraphStart(c.Playable);
            state = PlayState.Playing;
            Evaluate(0f);
        }

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            foreach (var c in _Clips.Where(c => c.Active).ToArray()) c.Behaviour?.OnBehaviourPause(c.Playable, default);
        }

        public void Resume()
        {
            if (!_HasGraph || state == PlayState.Playing) return;
            state = PlayState.Playing;
            foreach (var c in _Clips.Where(c => c.Active).ToArray()) c.Behaviour?.OnBehaviourPlay(c.Playable, default);
        }

        public void Stop()
        {
            if (!_HasGraph) return;
            _HasGraph = false;
            var wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            foreach (var c in _Clips.Where(c => c.Active).ToArray())
            {
                c.Active = false;
                SetTime(c, 0d);
                if (wasPlaying) c.Behaviour?.OnBehaviourPause(c.Playable, default);
            }
            foreach (var c in _Clips) c.Behaviour?.OnGraphStop(c.Playable);
            time = 0d;
            stopped?.Invoke(this);
        }

        private static void SetTime(Clip c, double t)
        {
            if (c.Playable.Node != null) c.Playable.Node.Time = t;
        }

        private bool Inside(Clip c) => time >= c.Start && time < c.Start + c.Duration;

        private void Evaluate(float deltaTime)
        {
            var info = new FrameData { deltaTime = deltaTime };
            foreach (var c in _Clips.ToArray())
            {
                if (state != PlayState.Playing) return;
                if (!c.Active || Inside(c)) continue;
                c.Active = false;
                SetTime(c, Math.Clamp(time - c.Start, 0d, c.Duration));
                c.Behaviour?.OnBehaviourPause(c.Playable, info);
            }
            foreach (var c in _Clips.ToArray())
            {
                if (state != PlayState.Playing) return;
                if (!Inside(c)) continue;
                SetTime(c, time - c.Start);
                if (!c.Active)
                {
                    c.Active = true;
                    c.Behaviour?.OnBehaviourPlay(c.Playable, info);
                    if (state != PlayState.Playing) return;
                }
                c.Behaviour?.PrepareFrame(c.Playable, info);
                // playerData is always null here, whereas Unity passes the object bound to the
                // clip's track.
                c.Behaviour?.ProcessFrame(c.Playable, info, null);
            }
        }

        private void Start()
        {
            if (playOnAwake) Play();
        }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            Evaluate(Time.deltaTime);
            if (state == PlayState.Playing && time >= duration) Stop();
        }
    }
}
