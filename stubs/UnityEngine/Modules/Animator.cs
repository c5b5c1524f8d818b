// Stand-in for UnityEngine's Animator (Unity engine): parameters are stored, there is no
// controller; a state entered by Play (or the host's default state) runs with a normalizedTime
// growing 1 per second, and the host-added StateMachineBehaviours hear enter/update/exit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(System.Type type) =>
            (ScriptableObject)System.Activator.CreateInstance(type);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _Name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _Name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => _Name != null && (name == _Name || name == "Base Layer." + _Name);
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> _Params = new Dictionary<string, object>();
        private List<StateMachineBehaviour> _Behaviours = new List<StateMachineBehaviour>();
        private string _State;
        private float _Time;

        /// <summary>Host-only: the state entered whenever the animator is enabled (as a controller's default state).</summary>
        public string defaultState;
        public float speed = 1f;

        /// <summary>
        /// A trigger is stored as true and stays set, since no transition ever reads it here; in
        /// Unity a transition that fires on a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => _Params[name] = true;
        public bool GetBool(string name) => _Params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetBool(string name, bool value) => _Params[name] = value;
        public float GetFloat(string name) => _Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetFloat(string name, float value) => _Params[name] = value;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (_State != null) Each(b => b.OnStateExit(this, Info, 0));
            _State = stateName;
            _Time = normalizedTime;
            Each(b => b.OnStateEnter(this, Info, 0));
        }

        /// <summary>
        /// The layer index is ignored and every layer reports the single state, whereas in Unity
        /// each layer runs its own state; behaviours likewise always hear layer 0.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info;

        public T GetBehaviour<T>() where T : StateMachineBehaviour => _Behaviours.OfType<T>().FirstOrDefault();

        /// <summary>Host-only: attaches a behaviour, as the controller's states would.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour) => _Behaviours.Add(behaviour);

        private AnimatorStateInfo Info => new AnimatorStateInfo(_State, _Time);

        private void Each(System.Action<StateMachineBehaviour> call)
        {
            foreach (var b in _Behaviours.ToArray()) call(b);
        }

        private void OnEnable()
        {
            if (defaultState != null) Play(defaultState);
        }

        private void Update()
        {
            if (_State == null)
            {
                if (defaultState == null) return;
                Play(defaultState);
            }
            _Time += Time.deltaTime * speed;
            Each(b => b.OnStateUpdate(this, Info, 0));
        }
    }
}
