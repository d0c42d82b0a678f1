// Stand-in for UnityEngine.Animator (Unity's animation module): keeps its parameters and the state a caller plays on each layer.
// There is no controller graph: no transition runs, so a state changes only through Play, and its time only through Update.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name;
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        public bool IsName(string name)
        {
            return _name != null && _name == name;
        }
    }

    public class Animator : Behaviour
    {
        private class LayerState
        {
            public string Name;
            public float NormalizedTime;
        }

        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        private readonly Dictionary<int, LayerState> _layers = new Dictionary<int, LayerState>();

        public AnimatorUpdateMode updateMode;
        public RuntimeAnimatorController runtimeAnimatorController;

        // The parameters set so far, in the order they were first set.
        public AnimatorControllerParameter[] parameters
        {
            get { return _parameters.ToArray(); }
        }

        private void Declare(string name)
        {
            // Any name becomes a parameter the first time it is set. In Unity only parameters
            // declared in the controller exist, and setting an unknown name only logs a warning.
            if (!_parameters.Exists(parameter => parameter.name == name))
                _parameters.Add(new AnimatorControllerParameter { name = name });
        }

        public void SetFloat(string name, float value) { Declare(name); _floats[name] = value; }

        public void SetInteger(string name, int value) { Declare(name); _ints[name] = value; }
        public int GetInteger(string name) { int value; return _ints.TryGetValue(name, out value) ? value : 0; }

        public void SetBool(string name, bool value) { Declare(name); _bools[name] = value; }
        public bool GetBool(string name) { bool value; return _bools.TryGetValue(name, out value) && value; }

        // A trigger stays set until ResetTrigger (no transition consumes it); GetBool reads it, as in Unity.
        public void SetTrigger(string name) { Declare(name); _bools[name] = true; }
        public void ResetTrigger(string name) { _bools[name] = false; }

        private LayerState Layer(int layer)
        {
            LayerState state;
            if (!_layers.TryGetValue(layer, out state))
            {
                state = new LayerState();
                _layers[layer] = state;
            }
            return state;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // When the layer is -1, this stub always plays on layer 0. In Unity, -1 plays the
            // first state with that name on any layer.
            var state = Layer(layer < 0 ? 0 : layer);
            state.Name = stateName;
            state.NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Any layer index, even a negative one or one never played, gives an unnamed state at
            // time 0. The lookup also adds that layer, which Update then advances. Unity reports
            // an invalid layer index as an error.
            var state = Layer(layerIndex);
            return new AnimatorStateInfo(state.Name, state.NormalizedTime);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        // Advances each layer's state; with no clips a state lasts one second.
        public void Update(float deltaTime)
        {
            foreach (var state in _layers.Values)
                state.NormalizedTime += deltaTime;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
