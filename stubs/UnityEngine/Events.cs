// A stand-in for the Unity engine (not Unity itself): UnityEvent with the runtime listeners that scripts add and the
// persistent ones that a scene wires (a target object and a method name, remapped when the object is copied).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
        }

        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        /// <summary>Not Unity: what the editor does when a scene wires the event to a component's or object's method.</summary>
        public void AddPersistentListener(Delegate call)
        {
            persistentCalls.Add(new PersistentCall { target = call.Target as Object, method = call.Method.Name });
        }

        /// <summary>Not Unity: the same with an argument set in the scene (a static parameter), passed instead of the event's.</summary>
        public void AddPersistentListener(Delegate call, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = call.Target as Object, method = call.Method.Name, argument = argument });
        }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall p in persistentCalls.ToArray())
            {
                if (!p.target)
                    continue;
                object[] callArgs = p.argument != null ? new[] { p.argument } : args;
                MethodInfo m = p.target.GetType().GetMethod(p.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Array.ConvertAll(callArgs, a => a.GetType()), null) ?? p.target.GetType().GetMethod(p.method, Type.EmptyTypes);
                try
                {
                    m.Invoke(p.target, m.GetParameters().Length == 0 ? null : callArgs);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException ?? e;
                }
            }
            foreach (Delegate d in listeners.ToArray())
                d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
