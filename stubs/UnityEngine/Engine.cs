// A stand-in for the Unity engine (not Unity itself): the player loop. Messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke, deferred Destroy, Instantiate and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo>[] messages = { new Dictionary<KeyValuePair<Type, string>, MethodInfo>(), new Dictionary<KeyValuePair<Type, string>, MethodInfo>() };
        internal static int loading;
        internal static string pendingScene;
        internal static int frame;
        static int endOfFrameStage;

        internal static void Register(GameObject go) { all.Add(go); roots.Add(go); }

        internal static void MakeAsset(GameObject go)
        {
            var list = new List<GameObject>();
            Subtree(go, list);
            foreach (GameObject g in list)
                all.Remove(g);
            roots.Remove(go);
            go.isAsset = true;
        }
        internal static void Root(GameObject go) { roots.Add(go); }
        internal static void Unroot(GameObject go) { roots.Remove(go); }
        internal static List<GameObject> Roots() { return new List<GameObject>(roots); }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            Transform old = go.transform;
            t.owner = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
            foreach (Transform child in old.children)
            {
                child.parentTransform = t;
                t.children.Add(child);
            }
            go.components[0] = t;
            old.destroyed = true;
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (messages[argCount].TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? candidates.FirstOrDefault();
            }
            messages[argCount][key] = found;
            return found;
        }

        internal static object CallMessage(MonoBehaviour target, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMessage(target.GetType(), name, withArg ? 1 : 0);
            if (m == null)
                return null;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(target, args);
                var routine = result as IEnumerator;
                if (routine != null && !withArg && IsLifecycle(name))
                    StartCoroutine(target, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static bool IsLifecycle(string name) { return name == "Start" || name == "Awake" || name == "OnEnable"; }

        static void Call(Behaviour b, string name)
        {
            var mb = b as MonoBehaviour;
            if (mb != null && FindMessage(mb.GetType(), name, 0) != null)
                CallMessage(mb, name, null, false);
        }

        internal static bool SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || FindMessage(mb.GetType(), name, value == null ? 0 : 1) == null)
                    continue;
                received = true;
                CallMessage(mb, name, value, value != null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return received;
        }

        // ---- activation ----

        internal static void Added(Component c)
        {
            var b = c as Behaviour;
            if (b != null && loading == 0 && c.owner.activeInHierarchy)
                Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.owner.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enableSent && !b.destroyed && b.owner.activeInHierarchy)
            {
                b.enableSent = true;
                b.EngineEnable();
                Call(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.enableSent)
                return;
            b.enableSent = false;
            b.EngineDisable();
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading > 0 || !b.owner.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else
                Sleep(b);
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.children.ToArray())
                Subtree(t.gameObject, list);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || loading > 0)
                return;
            var list = new List<GameObject>();
            Subtree(go, list);
            foreach (GameObject g in list)
            {
                if (now != g.activeInHierarchy)
                    continue;
                foreach (Component c in g.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null)
                        continue;
                    if (now)
                        Wake(b);
                    else
                    {
                        Sleep(b);
                        StopCoroutines(b as MonoBehaviour, r => true);
                    }
                }
            }
        }

        internal static void WakeAll()
        {
            foreach (GameObject go in all.ToArray())
                foreach (Component c in go.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b != null && go.activeInHierarchy && (!b.awoken || (b.enabled && !b.enableSent)))
                        Wake(b);
                }
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in roots.ToArray())
                CollectActive(go, list);
            return list;
        }

        static void CollectActive(GameObject go, List<Behaviour> list)
        {
            if (!go.activeFlag || go.destroyed)
                return;
            foreach (Component c in go.components)
            {
                var b = c as Behaviour;
                if (b != null && b.enabled)
                    list.Add(b);
            }
            foreach (Transform t in go.transform.children)
                CollectActive(t.gameObject, list);
        }

        internal static List<Object> FindObjects(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
            }
            return found;
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (!obj)
                return;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (go != null)
            {
                var list = new List<GameObject>();
                Subtree(go, list);
                foreach (GameObject g in list)
                    foreach (Component comp in g.components.ToArray())
                        Teardown(comp);
                foreach (GameObject g in list)
                {
                    g.destroyed = true;
                    all.Remove(g);
                    roots.Remove(g);
                }
                if (go.transform.parentTransform != null)
                    go.transform.parentTransform.children.Remove(go.transform);
            }
            else if (c != null && !(c is Transform))
            {
                Teardown(c);
                c.owner.components.Remove(c);
            }
            else if (c == null)
                obj.destroyed = true;
        }

        static void Teardown(Component c)
        {
            if (c.destroyed)
                return;
            var b = c as Behaviour;
            if (b != null)
            {
                Sleep(b);
                StopCoroutines(b as MonoBehaviour, r => true);
                CancelInvoke(b as MonoBehaviour, null);
                if (b.awoken)
                    Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method = null)
        {
            if (routine == null)
                return null;
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            if (owner == null)
                return;
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == owner && which(c))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.since = frame;
                var seconds = y as WaitForSeconds;
                if (seconds != null)
                    c.until = Time.time + seconds.seconds;
                if (y is WaitForEndOfFrame)
                    c.since = endOfFrameStage == 0 ? frame - 1 : frame;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.since >= frame || (c.wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (c.wait is WaitForSeconds && Time.time < c.until)
                    continue;
                var other = c.wait as Coroutine;
                if (other != null && !other.done)
                    continue;
                Step(c);
            }
        }

        // ---- Invoke ----

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Exists(i => i.owner == owner && i.method == method);
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (Time.time < i.at || !invocations.Contains(i))
                    continue;
                if (i.repeat > 0f)
                    i.at += i.repeat;
                else
                    invocations.Remove(i);
                if (i.owner && i.owner.isActiveAndEnabled)
                    CallMessage(i.owner, i.method, null, false);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>();
            loading++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
                if (parent != null)
                    clone.transform.SetParent(parent, false);
                if (placed)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
            }
            finally
            {
                loading--;
            }
            if (loading == 0)
                ActiveChanged(clone, false);
            return go != null ? (Object)clone : (Object)map[comp];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.activeFlag);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                Unroot(childCopy);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly object Skip = new object();

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                return false;
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // Copies what Unity serializes: public or [SerializeField] fields of the game's types, every field of the engine's own.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f, engineType))
                        continue;
                    object v = CopyValue(f.GetValue(from), f.FieldType, map, engineType);
                    if (v != Skip)
                        f.SetValue(to, v);
                }
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<object, object> map, bool engineType)
        {
            if (value == null)
            {
                if (engineType)
                    return null;
                if (declared.IsArray)
                    return Array.CreateInstance(declared.GetElementType(), 0);
                return IsList(declared) || IsSerializableClass(declared) ? Activator.CreateInstance(declared, true) : null;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Assembly == typeof(Engine).Assembly))
                return value;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Object)
                return value;
            if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var source = (IList)value;
                IList copy = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                map[value] = copy;
                for (int i = 0; i < source.Count; i++)
                {
                    object item = CopyValue(source[i], element, map, engineType);
                    item = item == Skip ? null : item;
                    if (type.IsArray)
                        copy[i] = item;
                    else
                        copy.Add(item);
                }
                return copy;
            }
            if (type.IsValueType || IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                if (!type.IsValueType)
                    map[value] = copy;
                // Like Unity, an object that keeps its data in its own way is told before it is written and after it is read.
                var receiver = value as ISerializationCallbackReceiver;
                if (receiver != null)
                    receiver.OnBeforeSerialize();
                CopyFields(value, copy, map);
                if (receiver != null)
                    ((ISerializationCallbackReceiver)copy).OnAfterDeserialize();
                return copy;
            }
            return engineType ? value : Skip;
        }

        // ---- the frame ----

        internal static void Frame(float dt)
        {
            frame++;
            endOfFrameStage = 0;
            Time.Advance(dt);
            foreach (Behaviour b in ActiveBehaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            List<Behaviour> fixedUpdates = ActiveBehaviours().FindAll(b => b is MonoBehaviour && FindMessage(b.GetType(), "FixedUpdate", 0) != null);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (Behaviour b in fixedUpdates)
                    if (b.started && b.isActiveAndEnabled)
                        Call(b, "FixedUpdate");
            }
            List<Behaviour> active = ActiveBehaviours();
            foreach (Behaviour b in active)
                if (b.started && b.isActiveAndEnabled)
                {
                    Call(b, "Update");
                    b.EngineUpdate();
                }
            RunInvocations();
            Resume(false);
            foreach (Behaviour b in active)
                if (b.started && b.isActiveAndEnabled)
                    Call(b, "LateUpdate");
            endOfFrameStage = 1;
            Resume(true);
            foreach (var pair in doomed.ToArray())
                if (pair.Value <= Time.time)
                {
                    doomed.Remove(pair);
                    DestroyNow(pair.Key);
                }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManagement.SceneManager.Load(scene);
            }
            Input.EndFrame();
        }

        internal static void Clear()
        {
            foreach (GameObject go in roots.ToArray())
                DestroyNow(go);
            coroutines.Clear();
            invocations.Clear();
            doomed.Clear();
            pendingScene = null;
            loading = 0;
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.keptOnLoad)
                    DestroyNow(go);
            doomed.RemoveAll(p => !p.Key);
        }

        internal static void SendToAll(string message, object value)
        {
            foreach (Behaviour b in ActiveBehaviours())
                if (b is MonoBehaviour && FindMessage(b.GetType(), message, 1) != null)
                    CallMessage((MonoBehaviour)b, message, value, true);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string method;
        internal object wait;
        internal int since;
        internal float until;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.method = method;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }
}
