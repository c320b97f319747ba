// Stand-in for UnityEngine (the player loop): scene roots, messages, coroutines, Destroy and Instantiate, stepped by the host/tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> sRoots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> sPhysics = new List<Component>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sPending = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> sDelayed = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool sBuildingAsset;
        static double sTime, sUnscaled;

        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; private set; }
        /// <summary>Start of each frame, before Start/Update (input stand-ins update here).</summary>
        public static event Action PreUpdate;
        /// <summary>End of each frame, after destroys.</summary>
        public static event Action PostFrame;
        /// <summary>Fired at the start of Reset(): other stand-ins clear their static state here.</summary>
        public static event Action Resetting;

        /// <summary>Runs one frame: PreUpdate, Start, FixedUpdate, physics, Update, coroutines, LateUpdate, 2D triggers, destroys, PostFrame.</summary>
        public static void Step(float deltaTime)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(sContext);
            FrameCount++;
            // The delta is not capped here, while Unity limits Time.deltaTime to
            // Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            sTime += Time.deltaTime; sUnscaled += deltaTime;
            Time.time = (float)sTime; Time.unscaledTime = (float)sUnscaled;
            Fire(PreUpdate);
            RunStarts();
            // FixedUpdate and the 2D physics step run exactly once per frame with the frame's
            // scaled delta, while Unity runs them zero or more times per frame on its fixed
            // timestep.
            Broadcast("FixedUpdate");
            Guard(() => Physics2D.Simulate(Time.deltaTime));
            Broadcast("Update");
            RunCoroutines(false);
            sContext.Run();
            Broadcast("LateUpdate");
            // Trigger callbacks come after LateUpdate here, while Unity sends them during the
            // physics step, before Update.
            Guard(Physics2D.UpdateTriggers);
            RunCoroutines(true);
            foreach (var d in sDelayed.ToArray())
                if (d.Value <= sTime) { sDelayed.Remove(d); Destroy(d.Key, 0f); }
            FlushDestroys();
            Guard(PlayerPrefs.Flush);
            Fire(PostFrame);
        }

        /// <summary>The main thread's context, as Unity's: awaited continuations (and async void exceptions) run inside Step.</summary>
        sealed class FrameContext : System.Threading.SynchronizationContext
        {
            readonly Queue<(System.Threading.SendOrPostCallback, object)> mQueue = new Queue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (mQueue) mQueue.Enqueue((d, state)); }
            public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);
            internal void Run()
            {
                for (int n = 0; n < 1000; n++)
                {
                    (System.Threading.SendOrPostCallback d, object state) item;
                    lock (mQueue) { if (mQueue.Count == 0) return; item = mQueue.Dequeue(); }
                    Guard(() => item.d(item.state));
                }
            }
        }
        static readonly FrameContext sContext = new FrameContext();

        /// <summary>Destroys every object (with OnDisable/OnDestroy) and clears the engine's static state.</summary>
        public static void Reset()
        {
            Fire(Resetting);
            Physics2D.Clear(); // all goes: no exits between the parts
            // objects made by OnDisable/OnDestroy handlers meanwhile are destroyed too, so that nothing is left half alive
            for (int guard = 0; sRoots.Count > 0 && guard < 10; guard++)
                foreach (var go in sRoots.ToArray()) Guard(() => DestroyNow(go));
            sRoots.Clear(); sBehaviours.Clear(); sPhysics.Clear(); sCoroutines.Clear();
            sPending.Clear(); sDelayed.Clear();
            FrameCount = 0; QuitRequested = false; sTime = sUnscaled = 0;
            Time.Reset();
            PrefabFactory.Clear();
            Resources.Clear();
            PlayerPrefs.Forget();
            Physics2D.Clear();
            Camera.sMain = null;
        }

        /// <summary>What Application.Quit does: sends OnApplicationQuit and raises QuitRequested.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Guard(PlayerPrefs.Flush);
            foreach (var mb in sBehaviours.ToArray()) if (mb.mAwoken && !mb.mDestroyed) Send(mb, "OnApplicationQuit");
        }

        /// <summary>Destroys every root object not marked DontDestroyOnLoad (scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (var go in sRoots.ToArray()) if (!go.mDontDestroy) Guard(() => DestroyNow(go));
        }

        static void Fire(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) Guard(h);
        }
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------- messages ----------------
        // A message method by name: with args 1, a one-parameter method is preferred, else a parameterless one.
        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            if (sMethods.TryGetValue((type, name, args), out var m)) return m;
            MethodInfo zero = null;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 && zero == null) zero = mi;
                    if (n == 1 && args == 1) { m = mi; break; }
                }
            return sMethods[(type, name, args)] = m ?? zero;
        }

        internal static void Send(Object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Broadcast(string name)
        {
            foreach (var mb in sBehaviours.ToArray())
                if (mb.mStarted && !mb.mDestroyed && mb.isActiveAndEnabled) Send(mb, name);
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in sBehaviours.ToArray())
                    if (!mb.mStarted && mb.mAwoken && !mb.mDestroyed && mb.isActiveAndEnabled)
                    {
                        mb.mStarted = again = true;
                        Send(mb, "Start");
                    }
            }
        }

        // ---------------- components and activation ----------------
        internal static bool IsBlankable(Type type) =>
            type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
            && !type.ContainsGenericParameters && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour)
            && !typeof(Transform).IsAssignableFrom(type);

        internal static Component NewComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: not a concrete component type: " + type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!go.mComponents.Exists(rc.mType.IsInstanceOfType)) go.AddComponent(rc.mType);
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = go;
            go.mComponents.Add(c);
            return c;
        }

        static void Register(Component c)
        {
            if (c is MonoBehaviour mb) sBehaviours.Add(mb);
            if (c is Collider2D || c is Rigidbody2D) sPhysics.Add(c);
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (!go.InScene) return;
            Register(c);
            if (go.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.mAwoken) { mb.mAwoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.mEnabledSent && !mb.mDestroyed && mb.gameObject.activeInHierarchy) { mb.mEnabledSent = true; Send(mb, "OnEnable"); }
        }

        static void Deactivate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            StopCoroutines(mb, co => true);
            if (mb.mEnabledSent) { mb.mEnabledSent = false; Send(mb, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.InScene || go.activeInHierarchy == was) return;
            Propagate(go, !was, true);
        }

        static void Propagate(GameObject go, bool active, bool top = false)
        {
            if (!top && !go.mActive) return;
            foreach (var c in go.mComponents.ToArray())
            {
                if (c.mDestroyed || go.activeInHierarchy != active) continue;
                if (active) Activate(c); else Deactivate(c);
            }
            foreach (var t in go.transform.mChildren.ToArray()) Propagate(t.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.InScene || !b.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else if (mb.mEnabledSent) { mb.mEnabledSent = false; Send(mb, "OnDisable"); }
        }

        internal static GameObject BlankChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent.gameObject.mAsset, false) { mView = true, layer = parent.gameObject.layer };
            go.transform.mParent = parent;
            parent.mChildren.Add(go.transform);
            return go;
        }

        // ---------------- finding ----------------
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var stack = new Stack<Transform>();
            for (int i = sRoots.Count - 1; i >= 0; i--) stack.Push(sRoots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.gameObject;
                if (go.mDestroyed || (!includeInactive && !go.mActive)) continue;
                yield return go;
                for (int i = t.mChildren.Count - 1; i >= 0; i--) stack.Push(t.mChildren[i]);
            }
        }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.mComponents.ToArray()) if (type.IsInstanceOfType(c) && !c.mDestroyed) yield return c;
            }
        }

        internal static IEnumerable<Component> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && go.InScene) yield break;
            foreach (var c in go.mComponents.ToArray()) if (!c.mDestroyed) yield return c;
            foreach (var t in go.transform.mChildren.ToArray())
                foreach (var c in Walk(t.gameObject, includeInactive)) yield return c;
        }

        // ---------------- destroy ----------------
        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.mDestroyed) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (t > 0f) { sDelayed.Add(new KeyValuePair<Object, double>(obj, sTime + t)); return; }
            if (obj is GameObject go) { if (go.mPendingDestroy) return; go.mPendingDestroy = true; }
            if (!sPending.Contains(obj)) sPending.Add(obj);
        }

        static void FlushDestroys()
        {
            for (int guard = 0; sPending.Count > 0 && guard < 100; guard++)
            {
                var list = sPending.ToArray();
                sPending.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.mDestroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) if (g.InScene) Physics2D.Leave(g);
                foreach (var g in all)
                    if (g.InScene) foreach (var c in g.mComponents.ToArray()) Deactivate(c);
                foreach (var g in all)
                    foreach (var c in g.mComponents.ToArray()) Dispose(c, g.InScene);
                foreach (var g in all) g.mDestroyed = true;
                var p = go.transform.mParent;
                if (p != null) p.mChildren.Remove(go.transform); else sRoots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c.gameObject != null && c.gameObject.InScene) Deactivate(c);
                Dispose(c, c.gameObject != null && c.gameObject.InScene);
                c.gameObject?.mComponents.Remove(c);
            }
            else obj.mDestroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.mChildren.ToArray()) Collect(t.gameObject, all);
        }

        static void Dispose(Component c, bool inScene)
        {
            if (c.mDestroyed) return;
            if (inScene && c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                if (mb.mAwoken) Send(mb, "OnDestroy");
                sBehaviours.Remove(mb);
            }
            sPhysics.Remove(c);
            c.mDestroyed = true;
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.mDestroyed || !owner.gameObject.InScene || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { mOwner = owner };
            co.mStack.Push(routine);
            sCoroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in sCoroutines.ToArray())
                if (co.mOwner == (object)owner && match(co)) { co.mDone = true; sCoroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            while (!co.mDone)
            {
                if (co.mStack.Count == 0) { co.mDone = true; sCoroutines.Remove(co); return; }
                var e = co.mStack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.mDone = true; sCoroutines.Remove(co); return; }
                if (co.mDone) return;
                if (!more) { co.mStack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { co.mStack.Push(nested); continue; }
                co.mWait = y;
                co.mFrame = FrameCount;
                if (y is WaitForSeconds w) co.mWaitUntil = (float)sTime + w.mSeconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in sCoroutines.ToArray())
            {
                if (co.mDone || (co.mWait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && co.mFrame == FrameCount) continue;
                bool ready = co.mWait switch
                {
                    WaitForSeconds _ => sTime >= co.mWaitUntil - 1e-5,
                    Coroutine c => c.mDone,
                    AsyncOperation a => a.isDone,
                    _ => true
                };
                if (ready) Advance(co);
            }
        }

        // ---------------- instantiate ----------------
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original.mDestroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // For an object with no GameObject, every field that is not readonly or
                // [NonSerialized] is copied, private unmarked ones included, while Unity's
                // Instantiate copies only serialized fields.
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool asset = parent != null && parent.gameObject.mAsset;
            var root = CloneTree(srcGo, map, asset);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, false);

            var t = root.transform;
            var src = srcGo.transform;
            if (parent != null) { t.mParent = parent; parent.mChildren.Add(t); }
            else if (!asset) sRoots.Add(root);
            if (parent == null) { t.position = src.position; t.rotation = src.rotation; }

            if (!asset)
            {
                var all = new List<GameObject>();
                Collect(root, all);
                foreach (var g in all) foreach (var c in g.mComponents) Register(c);
                if (root.activeInHierarchy) Propagate(root, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, bool asset)
        {
            var go = new GameObject(src.name, asset, false) { tag = src.tag, layer = src.layer };
            go.mActive = src.mActive;
            go.mView = src.mView;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.mGameObject = go;
                go.mComponents.Add(n);
                map[c] = n;
            }
            foreach (var ct in src.transform.mChildren)
            {
                var child = CloneTree(ct.gameObject, map, asset);
                child.transform.mParent = go.transform;
                go.transform.mChildren.Add(child.transform);
            }
            return go;
        }

        static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Copies what Unity would serialize: engine (stand-in) fields except [NonSerialized], and the game's public or [SerializeField] fields.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!all && !engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var v = f.GetValue(from);
                    if (engine && v != null && !(v is Object) && !(v is IList) && !f.FieldType.IsValueType && !(v is string) && f.GetValue(to) != null) continue;
                    if (!engine && !all && !Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(v, map, 0));
                }
        }

        static bool Serializable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t));

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            // Serializable objects nested four or more levels deep are shared by reference rather
            // than copied, while Unity's serializer copies such nesting down to ten levels.
            if (depth < 4 && (type.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate) && !(v is IDictionary))
            {
                var copy = sMemberwiseClone.Invoke(v, null);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
