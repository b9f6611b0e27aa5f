// Stands in for UnityEngine.GameObject, Component and Behaviour: the object hierarchy and component model.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        /// <summary>True for an asset (prefab) that lives outside the scene: no lifecycle, not found by searches.</summary>
        internal bool m_IsAsset;
        /// <summary>True for a placeholder made for missing art: looked-up children and asked-for components are made on first use.</summary>
        internal bool m_Placeholder;
        /// <summary>On a placeholder prefab made from a .prefab file: its components' serialized fields, keyed by component type (a child's under its path).</summary>
        internal System.Text.Json.JsonElement? m_PrefabData;
        internal Scene m_Scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null) foreach (var t in components) if (typeof(RectTransform).IsAssignableFrom(t) || NeedsRect(t)) rect = true;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.GetActiveScene();
            Engine.AddRoot(this);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal static GameObject MakeAsset(string name, bool placeholder)
        {
            var go = new GameObject(name, typeof(RectTransform));
            Engine.RemoveRoot(go);
            go.m_IsAsset = true;
            go.m_Placeholder = placeholder;
            return go;
        }

        static bool NeedsRect(Type t)
        {
            return typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t) || typeof(CanvasRenderer).IsAssignableFrom(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return !m_IsAsset && activeInTree; } }
        /// <summary>Active here and in every parent; for a prefab asset too, which searches go by.</summary>
        internal bool activeInTree { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInTree); } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        /// <summary>
        /// Any string is stored here, while Unity throws for a tag that is not defined in the tag
        /// manager; CompareTag below is likewise a plain string comparison.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public Scene scene { get { return m_Transform.root.gameObject.m_Scene; } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.HierarchyActiveChanged(this, after);
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) SwapToRect();
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (NeedsRect(componentType) && !(m_Transform is RectTransform)) SwapToRect();
            var c = NewComponent(componentType);
            c.m_GameObject = this;
            EmptySerializedLists(c);
            if (m_Placeholder) FillFromPrefab(c);
            m_Components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        /// <summary>
        /// A script with no parameterless constructor is made as the engine makes it: none of its
        /// own constructors runs, its engine base classes are set up.
        /// </summary>
        static Component NewComponent(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (Component)Activator.CreateInstance(type, true);
            var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var t = type.BaseType;
            while (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) t = t.BaseType;
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
            return c;
        }

        /// <summary>A component made under a placeholder prefab takes the fields its prefab's file gives its type.</summary>
        void FillFromPrefab(Component c)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (t.gameObject.m_PrefabData.HasValue)
                {
                    // A child's own fields stand under its path from the prefab's root.
                    string path = null;
                    for (var p = m_Transform; p != t; p = p.m_Parent) path = path == null ? p.gameObject.name : p.gameObject.name + "/" + path;
                    var data = t.gameObject.m_PrefabData.Value;
                    if (path != null && data.TryGetProperty(path, out var child)) data = child;
                    if (data.TryGetProperty(c.GetType().Name, out var fields)) AssetFactory.FillFrom(c, fields);
                    return;
                }
        }

        /// <summary>As Unity's serializer leaves them, a new script's serialized arrays and lists are empty, not null, and its curves have no keys.</summary>
        static void EmptySerializedLists(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
                    if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    else if (f.FieldType == typeof(AnimationCurve)) f.SetValue(c, new AnimationCurve());
                }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void SwapToRect()
        {
            var old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            // Unlike Unity, whose GetComponent never adds anything, a placeholder here makes and
            // attaches a missing concrete component on first request, so that lookup never returns
            // null for such a type. AddComponent then runs RequireComponent, the RectTransform
            // swap and FillFromPrefab, as for any added component.
            if (c == null && m_Placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) results.Add(t);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = includeInactive || activeInTree ? Search(type, includeInactive) : null;
            // As in GetComponent, a placeholder whose subtree holds no match adds the component to
            // itself rather than returning null as Unity does. Unlike GetComponent, this path does
            // not check that the type derives from Component, so a non-component type reaches the
            // cast in NewComponent.
            if (found == null && m_Placeholder && !type.IsAbstract && !type.IsInterface) found = AddComponent(type);
            return found;
        }

        Component Search(Type type, bool includeInactive)
        {
            if (!includeInactive && !m_ActiveSelf) return null;
            var c = FindComponent(type);
            if (c != null) return c;
            foreach (var child in m_Transform.m_Children)
            {
                c = child.gameObject.Search(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); if (includeInactive || activeInTree) Collect(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            if (includeInactive || activeInTree) Collect(includeInactive, l);
            return l.FindAll(type.IsInstanceOfType).ToArray();
        }

        void Collect<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !m_ActiveSelf) return;
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) results.Add(t);
            foreach (var child in m_Transform.m_Children) child.gameObject.Collect(includeInactive, results);
        }

        /// <summary>An animation event: its function gets the event's parameter of the type it takes (or the event itself).</summary>
        internal void SendAnimationEvent(AnimationEvent e)
        {
            bool any = false;
            foreach (var c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                var m = Engine.FindMethod(mb.GetType(), e.functionName, 0) ?? Engine.FindMethod(mb.GetType(), e.functionName, 1);
                if (m == null) continue;
                any = true;
                object arg = null;
                if (m.GetParameters().Length == 1)
                {
                    var t = m.GetParameters()[0].ParameterType;
                    arg = t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter
                        : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                }
                try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
            }
            if (!any) Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (var root in Engine.Roots())
                {
                    if (root.name != rootName || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    var t = root.transform.FindExisting(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Engine.AllGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined only gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.AllGameObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.AllGameObjects()) if (go.tag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
