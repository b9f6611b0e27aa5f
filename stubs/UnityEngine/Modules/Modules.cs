// Stands in for Unity's smaller modules: scenes, web requests, video, audio mixer, navigation, rendering, playables, profiling, serialization and assertions.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        internal string m_Name;
        internal int m_BuildIndex;
        public string name { get { return m_Name; } }
        public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Handle; }
    }

    /// <summary>Loading a scene by name or index makes an empty scene; objects not kept by DontDestroyOnLoad go.</summary>
    public static class SceneManager
    {
        static int s_NextHandle = 1;
        internal static Scene s_Active = new Scene { m_Handle = 1, m_Name = "Main", m_BuildIndex = 0 };

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>As in the engine, the scene is swapped at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(sceneBuildIndex, mode); }

        static void Swap(string sceneName, LoadSceneMode mode, int index)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
            var old = s_Active;
            var scene = new Scene { m_Handle = ++s_NextHandle, m_Name = name, m_BuildIndex = index };
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
                foreach (var r in Engine.Roots()) r.m_Scene = scene;
                s_Active = scene;
                sceneUnloaded?.Invoke(old);
                activeSceneChanged?.Invoke(old, scene);
            }
            Time.LevelLoaded();
            sceneLoaded?.Invoke(scene, mode);
        }

        sealed class SceneLoad : AsyncOperation
        {
            internal string m_Name; internal int m_Index; internal LoadSceneMode m_Mode;
            internal override void OnFinish() { Swap(m_Name, m_Mode, m_Index); }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new SceneLoad { m_Name = sceneName, m_Index = -1, m_Mode = mode };
            Engine.AddAsync(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new SceneLoad { m_Name = SceneUtility.GetScenePathByBuildIndex(sceneBuildIndex), m_Index = sceneBuildIndex, m_Mode = mode };
            Engine.AddAsync(op);
            return op;
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Any index gives a made-up path such as Assets/Scenes/Scene3.unity, while Unity gives the
        /// path from the build settings, or an empty string for an index not in them.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex) { return "Assets/Scenes/Scene" + buildIndex + ".unity"; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal override bool Ready { get { return webRequest.isDone; } }
    }

    /// <summary>A real HTTP request (a file:// address reads the file); it is done once the response or the failure has come back.</summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient s_Client = new HttpClient();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        volatile bool m_Done;
        internal static int s_InFlight;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return m_Done; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        /// <summary>
        /// Only 0 or 1 here, while Unity also reports the progress in between.
        /// </summary>
        public float downloadProgress { get { return m_Done ? 1 : 0; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            System.Threading.Interlocked.Increment(ref s_InFlight);
            Task.Run(SendAsync);
            Engine.AddAsync(op);
            return op;
        }

        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send() { return SendWebRequest(); }

        async Task SendAsync()
        {
            try
            {
                // An address that is a plain path is a file of the content folder (Resources').
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile || !url.Contains("://") && Uri.TryCreate(System.IO.Path.Combine(Resources.root, url), UriKind.Absolute, out uri))
                {
                    var fileBytes = await System.IO.File.ReadAllBytesAsync(uri.LocalPath);
                    responseCode = 200;
                    if (downloadHandler != null) { downloadHandler.m_Data = fileBytes; downloadHandler.isDone = true; }
                    m_Done = true;
                    return;
                }
                var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.m_Data ?? new byte[0]);
                    if (uploadHandler.contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in m_Headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // A timeout of 0 waits 100 seconds here, while in Unity 0 means no timeout.
                using var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100));
                var resp = await s_Client.SendAsync(req, cts.Token);
                responseCode = (long)resp.StatusCode;
                var headers = new Dictionary<string, string>();
                foreach (var h in resp.Headers) headers[h.Key] = string.Join(",", h.Value);
                m_ResponseHeaders = headers;
                var bytes = await resp.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) { downloadHandler.m_Data = bytes; downloadHandler.isDone = true; }
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref s_InFlight);
            }
            m_Done = true;
        }

        /// <summary>
        /// Does nothing here, so the request still runs to its end, while Unity stops it and
        /// finishes it with an error.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly StringBuilder m_Body = new StringBuilder();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value)
        {
            if (m_Body.Length > 0) m_Body.Append('&');
            m_Body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        /// <summary>
        /// The contents go as one base64 text field, and fileName and mimeType are ignored, while
        /// Unity sends a multipart form part.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { AddField(fieldName, Convert.ToBase64String(contents)); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(m_Body.ToString()); } }
        public Dictionary<string, string> headers { get { return m_Headers; } }
    }

    /// <summary>The old web request: a real HTTP GET (or POST with a form) run through UnityWebRequest.</summary>
    [Obsolete("Use UnityWebRequest.")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;

        public WWW(string url) { m_Request = Networking.UnityWebRequest.Get(url); m_Request.SendWebRequest(); }
        public WWW(string url, WWWForm form) { m_Request = Networking.UnityWebRequest.Post(url, form); m_Request.SendWebRequest(); }
        public WWW(string url, byte[] postData)
        {
            m_Request = new Networking.UnityWebRequest(url, "POST", new Networking.DownloadHandlerBuffer(), new Networking.UploadHandlerRaw(postData));
            m_Request.SendWebRequest();
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData)
        {
            foreach (var h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
        }

        public override bool keepWaiting { get { return !m_Request.isDone; } }
        public bool isDone { get { return m_Request.isDone; } }
        public string url { get { return m_Request.url; } }
        public string error { get { return m_Request.error; } }
        public string text { get { return m_Request.downloadHandler?.text ?? ""; } }
        public byte[] bytes { get { return m_Request.downloadHandler?.data ?? new byte[0]; } }
        public float progress { get { return m_Request.downloadProgress; } }
        /// <summary>
        /// Because LoadImage decodes nothing here, this is always a blank 2×2 texture, while Unity
        /// gives the downloaded image.
        /// </summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public void Dispose() { m_Request.Dispose(); }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; internal set; }
        public ulong frameCount { get; internal set; }
        public double frameRate { get; internal set; } = 30;
        public uint width { get; internal set; }
        public uint height { get; internal set; }
    }

    /// <summary>No video decoding: a prepared clip "plays" through its frames in frame time and shows a blank texture. At the end of
    /// its frames a looping clip starts over and any other stops; both raise loopPointReached. A clip of no frames has no known end.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        bool m_Prepared, m_Playing, m_Paused;
        float m_Start;

        [field: SerializeField] public VideoClip clip { get; set; }
        [field: SerializeField] public string url { get; set; }
        [field: SerializeField] public VideoSource source { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float playbackSpeed { get; set; } = 1f;
        [field: SerializeField] public VideoRenderMode renderMode { get; set; }
        [field: SerializeField] public RenderTexture targetTexture { get; set; }

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        [field: SerializeField] public bool isLooping { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public ulong frameCount { get { return clip != null ? clip.frameCount : 0; } }
        public double frameRate { get { return clip != null ? clip.frameRate : 0; } }
        public long frame { get { return m_Playing ? (long)((Time.time - m_Start) * frameRate * playbackSpeed) : -1; } set { m_Start = Time.time - (float)(value / Math.Max(1, frameRate)); } }
        public double time { get { return m_Playing ? Time.time - m_Start : 0; } set { m_Start = Time.time - (float)value; } }
        public Texture texture { get { return m_Prepared ? targetTexture ?? (Texture)new Texture2D((int)(clip?.width ?? 0), (int)(clip?.height ?? 0)) : null; } }

        public void Prepare()
        {
            if (m_Prepared) return;
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            if (!m_Prepared) Prepare();
            m_Playing = true; m_Paused = false; m_Start = Time.time;
            Engine.VideoPlaying(this);
            started?.Invoke(this);
        }

        /// <summary>Runs each frame while playing; false once it has stopped.</summary>
        internal bool Advance()
        {
            if (!m_Playing || m_Destroyed) return false;
            if (m_Paused || frameCount == 0 || frame < (long)frameCount) return true;
            if (isLooping) m_Start = Time.time;
            else m_Playing = false;
            try { loopPointReached?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
            return m_Playing;
        }
        public void Pause() { m_Paused = true; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Prepared = false; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        /// <summary>
        /// Any name is taken and the result is always true, while Unity gives false for a parameter
        /// the mixer does not expose; GetFloat gives false for a name never set.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshBuildSourceShape { Mesh = 0, Terrain = 1, Box = 2, Sphere = 3, Capsule = 4, ModifierBox = 5 }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
        public float agentRadius { get; set; }
        public float agentHeight { get; set; }
        public float agentSlope { get; set; }
        public float agentClimb { get; set; }
    }

    public struct NavMeshBuildSource
    {
        public Matrix4x4 transform { get; set; }
        public Vector3 size { get; set; }
        public NavMeshBuildSourceShape shape { get; set; }
        public int area { get; set; }
        public Object sourceObject { get; set; }
        public Component component { get; set; }
    }

    public struct NavMeshLinkData
    {
        public Vector3 startPosition { get; set; }
        public Vector3 endPosition { get; set; }
        public bool bidirectional { get; set; }
        public float width { get; set; }
        public int area { get; set; }
    }

    public struct NavMeshDataInstance
    {
        internal int m_Handle;
        public bool valid { get { return m_Handle != 0 && NavMesh.s_Data.ContainsKey(m_Handle); } }
        public void Remove() { NavMesh.RemoveNavMeshData(this); }
        public Object owner { get; set; }
    }

    public struct NavMeshLinkInstance
    {
        internal int m_Handle;
        public bool valid { get { return m_Handle != 0 && NavMesh.s_Links.ContainsKey(m_Handle); } }
        public void Remove() { NavMesh.RemoveLink(this); }
        public Object owner { get; set; }
    }

    public sealed class NavMeshData : Object
    {
        public Bounds sourceBounds { get; internal set; }
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        internal List<NavMeshBuildSource> m_Sources = new List<NavMeshBuildSource>();
    }

    /// <summary>Keeps the added meshes and links; no path finding is done.</summary>
    public static class NavMesh
    {
        internal static readonly Dictionary<int, NavMeshData> s_Data = new Dictionary<int, NavMeshData>();
        internal static readonly Dictionary<int, NavMeshLinkData> s_Links = new Dictionary<int, NavMeshLinkData>();
        static int s_Next;

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID)
        {
            // The same settings come back for any agent type here, while Unity gives the settings
            // of that agent type in the project.
            return new NavMeshBuildSettings { agentTypeID = agentTypeID, agentRadius = 0.5f, agentHeight = 2f, agentSlope = 45f, agentClimb = 0.75f };
        }
        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData) { s_Data[++s_Next] = navMeshData; return new NavMeshDataInstance { m_Handle = s_Next }; }
        public static void RemoveNavMeshData(NavMeshDataInstance handle) { s_Data.Remove(handle.m_Handle); }
        public static NavMeshLinkInstance AddLink(NavMeshLinkData link) { s_Links[++s_Next] = link; return new NavMeshLinkInstance { m_Handle = s_Next }; }
        public static void RemoveLink(NavMeshLinkInstance handle) { s_Links.Remove(handle.m_Handle); }
    }

    public static class NavMeshBuilder
    {
        /// <summary>
        /// Nothing is baked; the data only keeps a copy of the sources and the bounds, position and
        /// rotation given.
        /// </summary>
        public static NavMeshData BuildNavMeshData(NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds, Vector3 position, Quaternion rotation)
        {
            return new NavMeshData { sourceBounds = localBounds, position = position, rotation = rotation, m_Sources = new List<NavMeshBuildSource>(sources) };
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    /// <summary>Keeps play state; no timeline is evaluated.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public double time { get; set; }
        /// <summary>
        /// Only the state changes; time never advances here, while Unity moves it on as the
        /// timeline plays.
        /// </summary>
        public void Play() { state = PlayState.Playing; }
        public void Pause() { state = PlayState.Paused; }
        public void Stop() { state = PlayState.Paused; time = 0; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsNotNull(object value) { if (value == null || value is Object o && o == null) Debug.LogException(new AssertionException("Value was Null", null)); }
        public static void IsNull(object value) { if (!(value == null || value is Object o && o == null)) Debug.LogException(new AssertionException("Value was not Null", null)); }
    }
}
