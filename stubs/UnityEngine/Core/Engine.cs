// Stands in for the Unity player loop: frames, lifecycle messages, coroutines, Invoke, deferred Destroy and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_Async = new List<AsyncOperation>();
        static readonly List<Animation> s_Animations = new List<Animation>();
        static readonly List<Video.VideoPlayer> s_Videos = new List<Video.VideoPlayer>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int s_Suspend;
        internal static int frameCount;
        static readonly System.Diagnostics.Stopwatch s_FrameClock = System.Diagnostics.Stopwatch.StartNew();

        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public float time; public float rate; }

        // ---- frames

        /// <summary>Runs one frame of dt seconds: video ends, Start, FixedUpdate, Update, Invoke, coroutines, animation events, LateUpdate, OnGUI, end of frame, Destroy.</summary>
        internal static void Tick(float dt)
        {
            // While a web request is out, a frame lasts its dt of real time as in Unity, so that the
            // seconds a request is given (counted in realtimeSinceStartup) are not outrun by fast frames.
            while (Networking.UnityWebRequest.s_InFlight > 0 && s_FrameClock.Elapsed.TotalSeconds < dt)
                System.Threading.Thread.Sleep(1);
            s_FrameClock.Restart();
            frameCount++;
            Time.Advance(dt);
            Canvas.DriveRoots();
            foreach (var op in s_Async.ToArray()) if (op.m_ReadyFrame <= frameCount) { s_Async.Remove(op); op.Finish(); }
            foreach (var v in s_Videos.ToArray()) if (!v.Advance()) s_Videos.Remove(v);

            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Started && Live(mb) && mb.m_Enabled && mb.gameObject.activeInHierarchy) { mb.m_Started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per frame, just before Update, with no fixed time step
            // of its own. Unity runs it zero or more times a frame to keep a steady physics rate.
            Broadcast("FixedUpdate");
            Broadcast("Update");

            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.time < e.time) continue;
                if (!Live(e.mb)) { s_Invokes.Remove(e); continue; }
                // A rate of zero or less makes the entry fire once and be removed. Unity's
                // InvokeRepeating rejects such a rate with an exception.
                if (e.rate > 0) e.time += e.rate; else s_Invokes.Remove(e);
                Call(e.mb, e.name);
            }

            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_SteppedFrame != frameCount && !(co.m_Wait is WaitForEndOfFrame) && Ready(co)) Step(co);
            foreach (var a in s_Animations.ToArray())
                if (a.m_Destroyed || !a.SendEvents()) s_Animations.Remove(a);
            Broadcast("LateUpdate");
            GUILayout.s_Drawn.Clear();
            // OnGUI is called once per frame. Unity calls it once per GUI event, which is at least
            // a layout pass and a repaint pass each frame.
            Broadcast("OnGUI");
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Step(co);
            s_Coroutines.RemoveAll(c => c.m_Done);

            foreach (var kv in s_DestroyQueue.ToArray())
                if (kv.Value <= Time.time) { s_DestroyQueue.Remove(kv); if (!kv.Key.m_Destroyed) DestroyNow(kv.Key); }
            if (Application.s_QuitPending) { Application.s_QuitPending = false; Quit(); }
        }

        /// <summary>Sends OnApplicationQuit to every behaviour; unless one calls Application.CancelQuit the player stops.</summary>
        internal static bool Quit()
        {
            Application.s_QuitCancelled = false;
            foreach (var mb in s_Behaviours.ToArray())
                if (Live(mb)) CallMessage(mb, "OnApplicationQuit", null);
            if (Application.s_QuitCancelled) return false;
            Application.RaiseQuitting();
            Application.s_QuitRequested = true;
            return true;
        }

        static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_GameObject != null && !mb.m_GameObject.m_Destroyed; }

        static void Broadcast(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && Live(mb) && mb.m_Enabled && mb.gameObject.activeInHierarchy) Call(mb, message);
        }

        // ---- messages

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
            s_Methods[key] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            try
            {
                if (m.Invoke(mb, null) is IEnumerator routine && Live(mb) && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            var m = arg == null ? FindMethod(mb.GetType(), name, 0) : null;
            var args = (object[])null;
            if (m == null) { m = FindMethod(mb.GetType(), name, 1); args = new[] { arg }; }
            if (m == null) return false;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        // ---- lifecycle

        internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static List<GameObject> Roots() { return s_Roots.FindAll(g => !g.m_Destroyed); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var stack = new Stack<Transform>();
            foreach (var r in Roots()) stack.Push(r.transform);
            var list = new List<GameObject>();
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
            return list;
        }

        internal static IEnumerable<Object> AllLive(Type type)
        {
            foreach (var go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.m_Enabled)) yield return c;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Suspend == 0 && c is Animation a && c.gameObject.activeInHierarchy) a.Enabled();
            if (s_Suspend > 0 || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && Live(mb) && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (stopCoroutines) StopCoroutines(mb, c => true);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (s_Suspend > 0 || go.m_IsAsset) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (active && c is Animation a && !c.m_Destroyed && go.activeInHierarchy) a.Enabled();
                if (!(c is MonoBehaviour mb) || c.m_Destroyed || go.activeInHierarchy != active) continue;
                if (active) Activate(mb); else Deactivate(mb, true);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) HierarchyActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || s_Suspend > 0 || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) Activate(mb); else Deactivate(mb, false);
        }

        internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) { go.m_ActiveSelf = false; HierarchyActiveChanged(go, false); }
                DestroyTree(go);
                var t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                s_Roots.Remove(go);
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Deactivate(mb, true); Finish(mb); }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Finish(mb);
            foreach (var child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        static void Finish(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            CancelInvoke(mb, null);
            if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            s_Behaviours.Remove(mb);
        }

        /// <summary>Destroys every scene object that is not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var r in Roots()) if (!r.m_DontDestroy) DestroyNow(r);
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name, m_SteppedFrame = frameCount };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case WaitForSeconds w: return Time.time >= co.m_ResumeTime;
                case Coroutine c: return c.m_Done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.m_SteppedFrame = frameCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                if (!Live(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                if (cur is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        // ---- Invoke

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.time + Math.Max(0f, time), rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            s_Invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            return s_Invokes.Exists(e => e.mb == (object)mb && (name == null || e.name == name));
        }

        internal static void AnimationPlaying(Animation a) { if (!s_Animations.Contains(a)) s_Animations.Add(a); }
        internal static void VideoPlaying(Video.VideoPlayer v) { if (!s_Videos.Contains(v)) s_Videos.Add(v); }

        // ---- async operations

        internal static void AddAsync(AsyncOperation op) { op.m_ReadyFrame = frameCount + 1; s_Async.Add(op); }
    }

    /// <summary>Copies objects the way Instantiate does: a scene copy of a GameObject tree with its serialized fields.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            Engine.s_Suspend++;
            GameObject root;
            try
            {
                root = CopyTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, 0);
                if (parent != null) root.transform.SetParent(parent, worldSpace);
                if (pos.HasValue) root.transform.position = pos.Value;
                if (rot.HasValue) root.transform.rotation = rot.Value;
            }
            finally { Engine.s_Suspend--; }
            if (root.activeInHierarchy) Engine.HierarchyActiveChanged(root, true);
            return original is GameObject ? (Object)root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.tag = src.tag; dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.m_Placeholder = src.m_Placeholder;
            dst.m_PrefabData = src.m_PrefabData;
            var st = src.transform; var dt = dst.transform;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr) { var dr = (RectTransform)dt; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; dt.m_LocalPosition = st.m_LocalPosition; }
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(n);
                map[c] = n;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dt, false);
            }
            return dst;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // UnityEvent fields are not copied, so a clone keeps whatever listeners its
                    // constructor set up. Unity's Instantiate copies their persistent listeners.
                    if (!Serialized(f) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
                }
        }

        static bool CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || declared.IsPrimitive || declared.IsEnum) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            var vt = v.GetType();
            if (vt.IsValueType) return true;
            if (depth > 8) return false;
            if (v is Array arr)
            {
                var et = vt.GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), et, map, depth + 1, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, et, map, depth + 1, out var e) ? e : null);
                result = nl;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Events.UnityEventBase).IsAssignableFrom(vt) && !typeof(IEnumerable).IsAssignableFrom(vt))
            {
                object n;
                try { n = Activator.CreateInstance(vt, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(vt); }
                CopyFields(v, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }
}
