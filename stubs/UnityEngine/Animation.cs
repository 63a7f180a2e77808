// Stand-in for Unity's animation types (Unity engine): Animator keeps its parameters and the state
// that Play names, and plays nothing; AnimationCurve evaluates its keys for real; Gradient and the
// controller asset are blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animator controller asset (blank).</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>A parameter of an animator controller.</summary>
    public class AnimatorControllerParameter
    {
        public string name { get; }
    }

    /// <summary>
    /// The state an animator layer is in. Nothing plays, so a state is always at its end
    /// (normalizedTime 1) and lasts no time.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private readonly int _nameHash;

        internal AnimatorStateInfo(int nameHash) { _nameHash = nameHash; }

        public float length { get { return 0f; } }

        public float normalizedTime { get { return 1f; } }

        public bool IsName(string name) { return _nameHash != 0 && Animator.StringToHash(name) == _nameHash; }
    }

    /// <summary>
    /// Keeps the bool and trigger parameters of an animation state machine and the state that Play
    /// named; nothing is animated. It has no controller, so it lists no parameters.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private int _stateHash;

        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

        /// <summary>Unity's id of a parameter or state name.</summary>
        public static int StringToHash(string name)
        {
            // FNV-1a: a stable id for a name (0 is kept for "no state").
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name ?? "") hash = (hash ^ c) * 16777619;
                return hash == 0 ? 1 : hash;
            }
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value) { _bools[id] = value; }

        public bool GetBool(string name)
        {
            var id = StringToHash(name);
            bool value;
            return _triggers.Contains(id) || (_bools.TryGetValue(id, out value) && value);
        }

        /// <summary>Integer parameters are not kept: nothing reads them back.</summary>
        public void SetInteger(int id, int value) { }

        /// <summary>Sets a trigger; it stays set until reset, since no transition consumes it.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { _triggers.Add(id); }

        public void ResetTrigger(string name) { _triggers.Remove(StringToHash(name)); }

        /// <summary>Records the state as the current one.</summary>
        public void Play(string stateName) { _stateHash = StringToHash(stateName); }

        /// <summary>Clears the parameters and the current state, as a rebind to the controller's defaults does.</summary>
        public void Rebind()
        {
            _bools.Clear();
            _triggers.Clear();
            _stateHash = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_stateHash); }
    }

    /// <summary>Base of the scripts that an animator state runs (the stand-in never enters a state).</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>A key of an animation curve.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// A curve of keys: between two keys it follows the cubic Hermite spline of their values and
    /// tangents, before the first and after the last key it holds their values, as Unity does.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = (Keyframe[])keys.Clone();
            Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (_keys == null || _keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            var last = _keys[_keys.Length - 1];
            if (time >= last.time) return last.value;
            var i = 1;
            while (_keys[i].time < time) i++;
            var k0 = _keys[i - 1];
            var k1 = _keys[i];
            var dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            var t = (time - k0.time) / dt;
            var t2 = t * t;
            var t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * dt * k1.inTangent;
        }
    }

    /// <summary>A colour gradient (blank: it is only handed to particle systems, which draw nothing).</summary>
    [Serializable]
    public class Gradient
    {
    }
}
