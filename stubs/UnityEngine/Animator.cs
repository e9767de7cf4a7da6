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
            public int layer;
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

        public enum Mode { If, Greater, Less, Equals }

        public struct Condition
        {
            public string parameter;
            public Mode mode;
            public float threshold;
        }

        public readonly List<State> states = new List<State>();
        public readonly List<Transition> transitions = new List<Transition>();
        public readonly Dictionary<int, string> layerNames = new Dictionary<int, string>();

        /// <summary>Not Unity: names a layer as the asset does (a state's full path is "layer.state"); unnamed layers
        /// keep the editor's names, "Base Layer" and "Layer N".</summary>
        public RuntimeAnimatorController NameLayer(int layer, string layerName)
        {
            layerNames[layer] = layerName;
            return this;
        }

        internal string LayerName(int layer)
        {
            string n;
            return layerNames.TryGetValue(layer, out n) ? n : Animator.LayerName(layer);
        }

        /// <summary>Not Unity: adds a state of a layer as the asset holds it; a layer's first state is its default.</summary>
        public RuntimeAnimatorController AddState(string stateName, float length = 1f, bool loop = false, int layer = 0)
        {
            states.Add(new State { name = stateName, length = length, loop = loop, layer = layer });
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

        internal State Find(int hash, int layer)
        {
            return states.Find(s => (layer < 0 || s.layer == layer) && (Animator.StringToHash(s.name) == hash || Animator.StringToHash(LayerName(s.layer) + "." + s.name) == hash));
        }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash, pathHash;
        internal float len, time;

        public int shortNameHash { get { return nameHash; } }
        public int fullPathHash { get { return pathHash; } }
        public float length { get { return len; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash || Animator.StringToHash(name) == pathHash; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] readonly Dictionary<int, RuntimeAnimatorController.State> current = new Dictionary<int, RuntimeAnimatorController.State>();
        [NonSerialized] readonly Dictionary<int, float> normalized = new Dictionary<int, float>();
        [NonSerialized] readonly List<KeyValuePair<RuntimeAnimatorController.State, float>> pendingPlay = new List<KeyValuePair<RuntimeAnimatorController.State, float>>();
        [NonSerialized] readonly Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();

        internal static string LayerName(int layer) { return layer == 0 ? "Base Layer" : "Layer " + layer; }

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

        // Like Unity, the state changes at the animator's next update.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            RuntimeAnimatorController.State s = runtimeAnimatorController != null ? runtimeAnimatorController.Find(stateNameHash, layer) : null;
            if (s == null)
                Debug.LogWarning("Animator.GotoState: State could not be found");
            else
                pendingPlay.Add(new KeyValuePair<RuntimeAnimatorController.State, float>(s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime));
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }
        public void SetFloat(string name, float value) { values[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetInteger(string name, int value) { values[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { values[id] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            RuntimeAnimatorController.State s;
            if (!current.TryGetValue(layerIndex, out s) || s == null)
                return new AnimatorStateInfo();
            return new AnimatorStateInfo
            {
                nameHash = StringToHash(s.name),
                pathHash = StringToHash(runtimeAnimatorController.LayerName(layerIndex) + "." + s.name),
                len = s.length / Math.Max(Math.Abs(speed), 1e-6f),
                time = normalized[layerIndex]
            };
        }

        internal override void EngineEnable()
        {
            values.Clear();
            triggers.Clear();
            pendingPlay.Clear();
            current.Clear();
            if (runtimeAnimatorController == null)
                return;
            foreach (RuntimeAnimatorController.State s in runtimeAnimatorController.states)
                if (!current.ContainsKey(s.layer))
                    Enter(s, 0f);
        }

        void Enter(RuntimeAnimatorController.State state, float time)
        {
            current[state.layer] = state;
            normalized[state.layer] = time;
        }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            int id = StringToHash(c.parameter);
            float v;
            values.TryGetValue(id, out v);
            switch (c.mode)
            {
                case RuntimeAnimatorController.Mode.If: return triggers.Contains(id) || v != 0f;
                case RuntimeAnimatorController.Mode.Greater: return v > c.threshold;
                case RuntimeAnimatorController.Mode.Less: return v < c.threshold;
                default: return v == c.threshold;
            }
        }

        internal override void EngineUpdate()
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null)
                return;
            foreach (var play in pendingPlay.ToArray())
                Enter(play.Key, play.Value);
            pendingPlay.Clear();
            foreach (int layer in new List<int>(current.Keys))
                UpdateLayer(controller, layer);
        }

        void UpdateLayer(RuntimeAnimatorController controller, int layer)
        {
            RuntimeAnimatorController.State state = current[layer];
            float before = normalized[layer];
            float now = before + Time.deltaTime * speed / Math.Max(state.length, 1e-6f);
            normalized[layer] = now;
            for (int i = 0; i < state.events.Count; i++)
            {
                float at = state.events[i].Key;
                bool crossed = state.loop ? Math.Floor(now - at) > Math.Floor(before - at) : before <= at && now > at;
                if ((crossed || (before == 0f && at == 0f)) && current[layer] == state && !destroyed)
                    SendMessage(state.events[i].Value, state.eventArguments[i], SendMessageOptions.DontRequireReceiver);
            }
            foreach (RuntimeAnimatorController.Transition t in controller.transitions)
            {
                RuntimeAnimatorController.State to = controller.states.Find(s => s.name == t.to && s.layer == layer);
                if (to == null || (t.from != null && t.from != current[layer].name) || (t.from == null && to == current[layer]))
                    continue;
                if ((t.exitTime >= 0f && normalized[layer] < t.exitTime) || (t.conditions.Count == 0 && t.exitTime < 0f))
                    continue;
                if (!t.conditions.TrueForAll(Holds))
                    continue;
                foreach (RuntimeAnimatorController.Condition c in t.conditions)
                    triggers.Remove(StringToHash(c.parameter));
                // The switch happens at once and the target starts from its beginning, while Unity
                // blends across the transition's duration and may start the target at an offset.
                Enter(to, 0f);
                break;
            }
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Both overloads only set isPlaying and return true, even with no clip or an unknown name,
        /// and isPlaying never turns false again; Unity's Animation returns false when it cannot
        /// play and stops once a non-looping clip ends.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
    }
}
