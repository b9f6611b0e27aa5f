// Stands in for Unity's Android Java bridge and immediate-mode GUI: no Java VM and no screen, calls answer with defaults; GUI labels are kept for the frame.
using System;

namespace UnityEngine
{
    /// <summary>A Java object handle; there is no Java VM here, so calls return default values.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        protected AndroidJavaObject() { }
        internal string className { get; private set; }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default; }
        public FieldType Get<FieldType>(string fieldName) { return default; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A Java interface implemented in C#; with no Java VM nothing calls it.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
    }

    /// <summary>No screen: gizmos draw nothing.</summary>
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class UISystemProfilerApi
    {
        public static void AddMarker(string name, Object obj) { }
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string type, object value) { }
    }

    /// <summary>No screen: GUI calls lay out nothing; the labels of the last OnGUI pass are kept as what the screen shows.</summary>
    public class GUILayout
    {
        internal static readonly System.Collections.Generic.List<string> s_Drawn = new System.Collections.Generic.List<string>();
        public static void Space(float pixels) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { s_Drawn.Add(text); }
        public static void Label(string text, params GUILayoutOption[] options) { s_Drawn.Add(text); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("minWidth", minWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("minHeight", minHeight); }
    }
}
