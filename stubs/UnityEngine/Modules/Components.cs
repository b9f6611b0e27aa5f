// Stands in for Unity's engine components (camera, canvas, renderers, particles, animation, audio, colliders, lights): they keep state, nothing is drawn or simulated; rays hit box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        public Camera() { s_All.Add(this); }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in s_All) if (c && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        /// <summary>
        /// This gives main, unlike Unity, where current is the camera that is rendering at that
        /// moment.
        /// </summary>
        public static Camera current { get { return main; } }

        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public float depth { get; set; }
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        [field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        [field: SerializeField] public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        /// <summary>
        /// The setter ignores its value in this stub, so aspect always follows the pixel size. In
        /// Unity, setting aspect overrides that ratio.
        /// </summary>
        public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } set { } }

        Vector3 ToViewport(Vector3 local)
        {
            if (orthographic)
                return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = local.z == 0 ? 1e-6f : local.z;
            return new Vector3(local.x / (z * t * aspect) * 0.5f + 0.5f, local.y / (z * t) * 0.5f + 0.5f, local.z);
        }

        Vector3 FromViewport(Vector3 v)
        {
            float x = (v.x - 0.5f) * 2, y = (v.y - 0.5f) * 2;
            if (orthographic) return new Vector3(x * orthographicSize * aspect, y * orthographicSize, v.z);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(x * v.z * t * aspect, y * v.z * t, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) { return ToViewport(transform.InverseTransformPoint(position)); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return transform.TransformPoint(FromViewport(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }

        public Ray ViewportPointToRay(Vector3 p)
        {
            var near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(p.x, p.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public sealed class Canvas : Behaviour
    {
        static readonly List<Canvas> s_All = new List<Canvas>();

        public Canvas() { s_All.Add(this); }

        /// <summary>Places each active root canvas as the engine drives it: over the screen, or in front of its camera.</summary>
        internal static void DriveRoots()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in s_All)
            {
                if (!c.isActiveAndEnabled || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) continue;
                var t = c.transform;
                var cam = c.renderMode == RenderMode.ScreenSpaceCamera ? c.worldCamera : null;
                if (cam == null)
                {
                    t.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
                    t.rotation = Quaternion.identity;
                    t.localScale = Vector3.one * c.scaleFactor;
                    continue;
                }
                float h = cam.orthographic ? cam.orthographicSize * 2 : 2 * c.planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                t.position = cam.transform.position + cam.transform.forward * c.planeDistance;
                t.rotation = cam.transform.rotation;
                t.localScale = Vector3.one * (h / Screen.height * c.scaleFactor);
            }
        }

        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public float planeDistance { get; set; } = 100f;
        [field: SerializeField] public bool pixelPerfect { get; set; }
        [field: SerializeField] public float scaleFactor { get; set; } = 1f;
        public bool isRootCanvas { get { return rootCanvas == this; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.gameObject.FindComponent(typeof(Canvas)) as Canvas; if (c != null) top = c; }
                return top;
            }
        }
        /// <summary>
        /// The body is empty in this stub. Unity rebuilds layout and graphics for all canvases
        /// here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        /// <summary>
        /// The body is empty in this stub. Unity clears the renderer's geometry here.
        /// </summary>
        public void Clear() { }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// This is a zero-size box at the transform's position. Unity gives the world-space box
        /// around what the renderer draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }

        bool m_Instanced;

        /// <summary>The renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = m_Materials[i] != null ? new Material(m_Materials[i]) : null;
                    m_Instanced = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; m_Instanced = false; }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) { m_Materials = new[] { new Material((Shader)null) }; m_Instanced = true; }
                return materials[0];
            }
            set { sharedMaterial = value; m_Instanced = false; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public SpriteDrawMode drawMode { get; set; }
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }

    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }
    public enum LineAlignment { View = 0, Local = 1, TransformZ = 1 }

    public sealed class LineRenderer : Renderer
    {
        [field: SerializeField] public LineTextureMode textureMode { get; set; }
        [field: SerializeField] public LineAlignment alignment { get; set; }
        [field: SerializeField] public int numCornerVertices { get; set; }
        [field: SerializeField] public Gradient colorGradient { get; set; } = new Gradient();
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        public int positionCount
        {
            get { return m_Positions.Count; }
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        [field: SerializeField] public float widthMultiplier { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public void SetPositions(Vector3[] positions) { m_Positions = new List<Vector3>(positions); }
    }

    public sealed class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    /// <summary>Keeps play state; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_Playing;
        [SerializeField] bool m_Paused;

        public struct MainModule
        {
            internal ParticleSystem m_System;
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
        }

        [SerializeField] internal float m_Duration = 5f, m_Speed = 1f;
        [SerializeField] internal bool m_Loop = true, m_PlayOnAwake = true;

        public MainModule main { get { return new MainModule { m_System = this }; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public float time { get; set; }
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; p.time = 0; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Paused = true; }
        public void Clear() { Clear(true); }
        /// <summary>
        /// The body is empty, so nothing is removed and play state is kept. Unity removes all live
        /// particles here.
        /// </summary>
        public void Clear(bool withChildren) { }
    }

    public class RuntimeAnimatorController : Object { }
    public class Avatar : Object { }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime, m_Length;
        public float length { get { return m_Length; } }
        /// <summary>
        /// This is fixed at 1 in this stub. In Unity it is the playback speed of the state.
        /// </summary>
        public float speed { get { return 1; } }
    }

    /// <summary>Keeps parameters and the state asked to play; no clips are sampled.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        int m_State;
        float m_StateStart;

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [field: SerializeField] public Avatar avatar { get; set; }
        [field: SerializeField] public float speed { get; set; } = 1f;
        public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }

        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; }
        }

        T Get<T>(int id) { return m_Params.TryGetValue(id, out var v) && v is T t ? t : default; }
        public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; }
        public void SetTrigger(int id) { m_Params[id] = true; }
        public void ResetTrigger(string name) { m_Params.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Params.Remove(id); }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>
        /// Only the state hash and start time are kept. Layer and normalizedTime are ignored,
        /// whereas Unity honours both.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { m_State = stateNameHash; m_StateStart = Time.time; }
        /// <summary>
        /// In this stub the state switches at once with no blend, unlike Unity's timed transition.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = 0) { Play(stateHashName, layer, normalizedTime); }
        /// <summary>
        /// The body is empty in this stub. Unity advances the animator by deltaTime here.
        /// </summary>
        public void Update(float deltaTime) { }
        public void Rebind() { m_Params.Clear(); }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();
        [field: SerializeField] public float length { get; set; } = 1f;
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events = new List<AnimationEvent>(value); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
    }

    /// <summary>A call a clip makes, at its time, to the function of that name on the animated object's scripts.</summary>
    [Serializable]
    public sealed class AnimationEvent
    {
        [field: SerializeField] public string functionName { get; set; }
        [field: SerializeField] public float time { get; set; }
        [field: SerializeField] public string stringParameter { get; set; }
        [field: SerializeField] public float floatParameter { get; set; }
        [field: SerializeField] public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip?.length ?? 0; } }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
    }

    /// <summary>Keeps clips and what is playing; a clip plays for its length in frame time and sends its events as their times pass.</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        string m_Playing;
        float m_Started;

        [field: SerializeField] public AnimationClip clip { get; set; }
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        [field: SerializeField] public bool playAutomatically { get; set; } = true;

        /// <summary>As its object becomes active, the default clip plays when it plays automatically.</summary>
        internal void Enabled() { if (playAutomatically && clip != null && m_Playing == null) Play(); }

        public AnimationState this[string name] { get { return m_States.TryGetValue(name, out var s) ? s : null; } }

        public bool isPlaying { get { return m_Playing != null && IsPlaying(m_Playing); } }
        public bool IsPlaying(string name)
        {
            if (m_Playing != name) return false;
            var s = this[name];
            var w = s?.wrapMode ?? wrapMode;
            return s == null || w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || Time.time - m_Started < s.length / Math.Max(1e-6f, Math.Abs(s.speed));
        }

        public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { m_Owner = this, name = newName, clip = clip, wrapMode = clip.wrapMode }; }
        public bool Play() { return clip != null ? Play(clip.name) : m_States.Count > 0 && Play(new List<string>(m_States.Keys)[0]); }
        /// <summary>
        /// The mode is ignored in this stub. In Unity it decides which other playing animations are
        /// stopped.
        /// </summary>
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation)
        {
            if (!m_States.ContainsKey(animation))
            {
                if (clip == null || clip.name != animation) return false;
                AddClip(clip, animation);
            }
            m_Playing = animation; m_Started = Time.time; m_EventsDone = -1f;
            Engine.AnimationPlaying(this);
            return true;
        }

        float m_EventsDone;

        /// <summary>Sends the playing clip's events whose time has come since the last frame; false once the clip is over.</summary>
        internal bool SendEvents()
        {
            var s = m_Playing != null ? this[m_Playing] : null;
            if (s == null || s.clip == null || !isActiveAndEnabled) return false;
            float len = Math.Max(1e-6f, s.length), now = (Time.time - m_Started) * Math.Abs(s.speed);
            var w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
            bool loops = w == WrapMode.Loop || w == WrapMode.PingPong;
            if (!loops) now = Math.Min(now, len);
            var events = s.clip.events;
            for (int cycle = (int)Math.Floor(Math.Max(0f, m_EventsDone) / len), last = loops ? (int)Math.Floor(now / len) : 0; cycle <= last; cycle++)
                foreach (var e in events)
                {
                    float at = cycle * len + e.time;
                    if (at > m_EventsDone && at <= now) gameObject.SendAnimationEvent(e);
                }
            m_EventsDone = now;
            return loops || now < len;
        }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// The fade length is ignored, and the clip replaces the old one at once. Unity blends over
        /// fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
        /// <summary>
        /// The body is empty in this stub. Unity applies the current animation state to the object
        /// here.
        /// </summary>
        public void Sample() { }
        public void Rewind() { m_Started = Time.time; }
        public System.Collections.IEnumerator GetEnumerator() { return m_States.Values.GetEnumerator(); }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>Keeps play state; no sound is output.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_Started;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public int priority { get; set; } = 128;
        [field: SerializeField] public float minDistance { get; set; } = 1f;
        [field: SerializeField] public float maxDistance { get; set; } = 500f;
        [field: SerializeField] public float dopplerLevel { get; set; } = 1f;
        [field: SerializeField] public float spread { get; set; }
        [field: SerializeField] public float panStereo { get; set; }
        [field: SerializeField] public float reverbZoneMix { get; set; } = 1f;
        [field: SerializeField] public bool bypassEffects { get; set; }
        [field: SerializeField] public bool bypassListenerEffects { get; set; }
        [field: SerializeField] public bool bypassReverbZones { get; set; }
        [field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
        [field: SerializeField] public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get { return m_Playing ? Time.time - m_Started : 0; } set { m_Started = Time.time - value; } }

        public bool isPlaying { get { return m_Playing && !m_Paused && (loop || clip == null || clip.length <= 0 || Time.time - m_Started < clip.length); } }
        public void Play() { m_Playing = true; m_Paused = false; m_Started = Time.time; }
        /// <summary>
        /// The delay is ignored, so playback starts immediately. In Unity playback is held back by
        /// that delay.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { m_Paused = true; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        [field: SerializeField] public bool isTrigger { get; set; }
        /// <summary>
        /// This is a zero-size box at the transform's position. Unity gives the world-space box of
        /// the collider's shape.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>A ray against this collider's shape; no rigid bodies are simulated.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            // Only BoxCollider can be hit. Sphere and mesh colliders always return false here,
            // whereas Unity tests their shapes.
            if (!(this is BoxCollider box)) return false;
            // The box in its own space: the slabs of each axis, entered and left along the ray.
            var toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyPoint3x4(ray.origin + ray.direction) - o;
            Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            var n = Vector3.zero;
            if (axis >= 0) n[axis] = d[axis] > 0 ? -1f : 1f;
            var toWorld = transform.localToWorldMatrix;
            hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = this, normal = (toWorld.MultiplyPoint3x4(n) - toWorld.MultiplyPoint3x4(Vector3.zero)).normalized };
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
    }

    public sealed class MeshCollider : Collider
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        [field: SerializeField] public bool convex { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>Rays against the scene's active box colliders (the nearest hit); no rigid bodies are simulated.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (Collider c in Engine.AllLive(typeof(Collider)))
            {
                // A collider is skipped when it is disabled or when its layer bit is missing from
                // layerMask. The nearest hit among the rest wins.
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.Raycast(ray, out var hit, maxDistance) && (!any || hit.distance < hitInfo.distance)) { hitInfo = hit; any = true; }
            }
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance); }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public sealed class Light : Behaviour
    {
        [field: SerializeField] public LightType type { get; set; } = LightType.Directional;
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float range { get; set; } = 10f;
    }

    /// <summary>Screen/rect conversions for UI: real math through the camera (none: overlay, screen equals world).</summary>
    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            var n = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float d = Vector3.Dot(rect.position - ray.origin, n) / denom;
            worldPoint = ray.GetPoint(d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            var toLocal = root.worldToLocalMatrix;
            bool any = false;
            var b = new Bounds();
            foreach (var rt in child.GetComponentsInChildren<RectTransform>())
            {
                rt.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    var p = toLocal.MultiplyPoint3x4(c);
                    if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p);
                }
            }
            return b;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) { return CalculateRelativeRectTransformBounds(trans, trans); }
    }
}
