// A stand-in for the Unity engine (not Unity itself): the Animator runs the state machine of the controller that
// the host hands in as an asset would (states with their length, transitions on triggers, bools, ints and floats,
// exit times and animation events). Nothing is animated on screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
            public readonly List<object> eventArguments = new List<object>();
        }

        public class Transition
        {
            public string from, to;
            public float exitTime = -1f;
            public readonly List<Condition> conditions = new List<Condition>();
        }

        public enum Mode { If, IfNot, Greater, Less, Equals }

        public struct Condition
        {
            public string parameter;
            public Mode mode;
            public float threshold;
        }

        public readonly List<State> states = new List<State>();
        public readonly List<Transition> transitions = new List<Transition>();

        /// <summary>Not Unity: adds a state as the asset holds it; the first one is the default.</summary>
        public RuntimeAnimatorController AddState(string stateName, float length = 1f, bool loop = false)
        {
            states.Add(new State { name = stateName, length = length, loop = loop });
            return this;
        }

        /// <summary>Not Unity: a transition from a state (null: any state) when every condition holds, or at its exit time.</summary>
        public RuntimeAnimatorController AddTransition(string from, string to, float exitTime, params Condition[] conditions)
        {
            var t = new Transition { from = from, to = to, exitTime = exitTime };
            t.conditions.AddRange(conditions);
            transitions.Add(t);
            return this;
        }

        /// <summary>Not Unity: an animation event of a state's clip, sent to its object at that normalized time.</summary>
        public RuntimeAnimatorController AddEvent(string stateName, float normalizedTime, string function, object argument = null)
        {
            State s = states.Find(x => x.name == stateName);
            s.events.Add(new KeyValuePair<float, string>(normalizedTime, function));
            s.eventArguments.Add(argument);
            return this;
        }

        public static Condition Trigger(string p) { return new Condition { parameter = p, mode = Mode.If }; }
        public static Condition When(string p, Mode mode, float threshold = 0f) { return new Condition { parameter = p, mode = mode, threshold = threshold }; }

        internal State Find(int hash)
        {
            return states.Find(s => Animator.StringToHash(s.name) == hash || Animator.StringToHash("Base Layer." + s.name) == hash);
        }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash, pathHash;
        internal float len, time;

        public int shortNameHash { get { return nameHash; } }
        public int fullPathHash { get { return pathHash; } }
        public float length { get { return len; } }
        public float normalizedTime { get { return time; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash || Animator.StringToHash(name) == pathHash; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] RuntimeAnimatorController.State current;
        [NonSerialized] float normalized;
        [NonSerialized] int pendingPlay;
        [NonSerialized] readonly Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char ch in name)
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { pendingPlay = stateNameHash; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }
        public void SetBool(string name, bool value) { values[StringToHash(name)] = value ? 1f : 0f; }
        public void SetBool(int id, bool value) { values[id] = value ? 1f : 0f; }
        public void SetFloat(string name, float value) { values[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetInteger(string name, int value) { values[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { values[id] = value; }
        public float GetFloat(string name) { float v; return values.TryGetValue(StringToHash(name), out v) ? v : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null)
                return new AnimatorStateInfo();
            return new AnimatorStateInfo
            {
                nameHash = StringToHash(current.name),
                pathHash = StringToHash("Base Layer." + current.name),
                len = current.length / Math.Max(Math.Abs(speed), 1e-6f),
                time = normalized
            };
        }

        internal override void EngineEnable()
        {
            values.Clear();
            triggers.Clear();
            pendingPlay = 0;
            Enter(runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0 ? runtimeAnimatorController.states[0] : null);
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            current = state;
            normalized = 0f;
        }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            int id = StringToHash(c.parameter);
            float v;
            values.TryGetValue(id, out v);
            switch (c.mode)
            {
                case RuntimeAnimatorController.Mode.If: return triggers.Contains(id) || v != 0f;
                case RuntimeAnimatorController.Mode.IfNot: return !triggers.Contains(id) && v == 0f;
                case RuntimeAnimatorController.Mode.Greater: return v > c.threshold;
                case RuntimeAnimatorController.Mode.Less: return v < c.threshold;
                default: return v == c.threshold;
            }
        }

        internal override void EngineUpdate()
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null || current == null)
                return;
            if (pendingPlay != 0)
            {
                RuntimeAnimatorController.State s = controller.Find(pendingPlay);
                pendingPlay = 0;
                if (s != null)
                    Enter(s);
            }
            float before = normalized;
            normalized += Time.deltaTime * speed / Math.Max(current.length, 1e-6f);
            RuntimeAnimatorController.State state = current;
            for (int i = 0; i < state.events.Count; i++)
            {
                float at = state.events[i].Key;
                bool crossed = state.loop ? Math.Floor(normalized - at) > Math.Floor(before - at) || (before == 0f && at == 0f)
                    : before <= at && normalized > at || (before == 0f && at == 0f);
                if (crossed && current == state)
                    SendMessage(state.events[i].Value, state.eventArguments[i], SendMessageOptions.DontRequireReceiver);
            }
            foreach (RuntimeAnimatorController.Transition t in controller.transitions)
            {
                if (t.from != null && t.from != current.name)
                    continue;
                if (t.from == null && t.to == current.name)
                    continue;
                if (t.exitTime >= 0f && normalized < t.exitTime)
                    continue;
                if (t.conditions.Count == 0 && t.exitTime < 0f)
                    continue;
                if (!t.conditions.TrueForAll(Holds))
                    continue;
                foreach (RuntimeAnimatorController.Condition c in t.conditions)
                    triggers.Remove(StringToHash(c.parameter));
                Enter(controller.states.Find(s => s.name == t.to));
                break;
            }
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
    }
}
