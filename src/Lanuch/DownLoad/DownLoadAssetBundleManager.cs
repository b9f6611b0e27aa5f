using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.Networking;

namespace Civilization.Lanuch.DownLoad
{
    /// <summary>
    /// Brings the client's content up to the content server's. The server's patchbase.ini names
    /// its content version ("version="), the client and library versions it expects
    /// ("appversion=", "libversion=") and the packs of that content, one "file=NAME SIZE" line
    /// each, which are fetched from the language's folder beside it. The content version the
    /// client has is kept in version.ini among the downloaded packs, or is the one it shipped
    /// with. A client with no content server set has nothing to update.
    /// </summary>
    public class DownLoadAssetBundleManager : MonoBehaviour
    {
        public const string PatchbaseFile = "patchbase.ini";
        public const string LocalVersionFile = "version.ini";

        private static DownLoadAssetBundleManager mInstance;

        public static DownLoadAssetBundleManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject go = new GameObject("DownLoadAssetBundleManager");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<DownLoadAssetBundleManager>();
                }
                return mInstance;
            }
        }

        private string mPackPath = string.Empty;
        private string mServerVersion = string.Empty;
        private readonly List<KeyValuePair<string, uint>> mPacks = new List<KeyValuePair<string, uint>>();
        private UpdateCallBack mFinish;
        private UpdateError mError;

        /// <summary>
        /// The client version the content server expects; empty when it names none.
        /// </summary>
        public string ServerAppVersion { get; private set; } = string.Empty;

        /// <summary>
        /// The game library version the content server expects; empty when it names none.
        /// </summary>
        public string ServerLibVersion { get; private set; } = string.Empty;

        public string RemotePath { get; private set; } = string.Empty;

        public string GetLocalVersion()
        {
            string path = LaunchInfo.GetAssetbundletPath(LocalVersionFile);
            if (File.Exists(path))
            {
                return File.ReadAllText(path).Trim();
            }
            return LaunchInfo.LocalAssetVersion;
        }

        public string GetServerVersion()
        {
            return mServerVersion;
        }

        /// <summary>
        /// The total size of the packs the client lacks; 0 when its content is the server's.
        /// </summary>
        public uint GetUpdateSize()
        {
            if (string.IsNullOrEmpty(mServerVersion) || mServerVersion == GetLocalVersion())
            {
                return 0;
            }
            uint size = 0;
            foreach (KeyValuePair<string, uint> pack in mPacks)
            {
                size += pack.Value;
            }
            return Math.Max(size, 1u);
        }

        /// <summary>
        /// Reads the server's patchbase.ini and answers finish(false) when the versions match, or
        /// finish(true, size) when there is new content; error gets the load status when the
        /// server cannot be read. clearCache forgets the content version downloaded before.
        /// </summary>
        public void CheckUpdateAssetBundle(string remotePath, UpdateCallBack finish, UpdateError error, bool clearCache, string language)
        {
            mFinish = finish;
            mError = error;
            RemotePath = remotePath ?? string.Empty;
            mPackPath = RemotePath + language + "/";
            if (clearCache)
            {
                string versionPath = LaunchInfo.GetAssetbundletPath(LocalVersionFile);
                if (File.Exists(versionPath))
                {
                    File.Delete(versionPath);
                }
            }
            if (!RemotePath.StartsWith("http://") && !RemotePath.StartsWith("https://"))
            {
                mServerVersion = GetLocalVersion();
                Finish(false, 0);
                return;
            }
            StartCoroutine(Fetch(RemotePath + PatchbaseFile, (request) =>
            {
                if (request == null)
                {
                    Error(Civilization.Lanuch.Utils.WebLoadStatus.WLS_ERROR.ToString());
                    return;
                }
                ReadPatchbase(request.downloadHandler.text);
                uint size = GetUpdateSize();
                Finish(size > 0, size);
            }));
        }

        private void ReadPatchbase(string text)
        {
            mPacks.Clear();
            mServerVersion = string.Empty;
            ServerAppVersion = string.Empty;
            ServerLibVersion = string.Empty;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "version": mServerVersion = value; break;
                    case "appversion": ServerAppVersion = value; break;
                    case "libversion": ServerLibVersion = value; break;
                    case "file":
                        string[] words = value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        uint size = 0;
                        if (words.Length > 1)
                        {
                            uint.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out size);
                        }
                        if (words.Length > 0)
                        {
                            mPacks.Add(new KeyValuePair<string, uint>(words[0], size));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Downloads the server's packs into the client's pack folder, reporting speed (bytes a
        /// second), progress (percent) and bytes so far, then records the server's version and
        /// finishes with no further update.
        /// </summary>
        public void StartUpdate(UpdateProgress progress, ExtractProgress extract)
        {
            StartCoroutine(Download(progress, extract));
        }

        private IEnumerator Download(UpdateProgress progress, ExtractProgress extract)
        {
            float start = Time.realtimeSinceStartup;
            uint total = Math.Max(GetUpdateSize(), 1u);
            float done = 0;
            for (int i = 0; i < mPacks.Count; i++)
            {
                string name = mPacks[i].Key;
                UnityWebRequest loaded = null;
                yield return Fetch(mPackPath + name, (request) => loaded = request);
                if (loaded == null)
                {
                    Error(Civilization.Lanuch.Utils.WebLoadStatus.WLS_ERROR.ToString());
                    yield break;
                }
                byte[] data = loaded.downloadHandler.data;
                string path = LaunchInfo.GetAssetbundletPath(name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
                done += data.Length;
                if (progress != null)
                {
                    float seconds = Mathf.Max(Time.realtimeSinceStartup - start, 0.001f);
                    progress(done / seconds, Mathf.Min(100f, done * 100f / total), done);
                }
            }
            string versionPath = LaunchInfo.GetAssetbundletPath(LocalVersionFile);
            Directory.CreateDirectory(Path.GetDirectoryName(versionPath));
            File.WriteAllText(versionPath, mServerVersion);
            if (extract != null)
            {
                extract(100f, 100f);
            }
            Finish(false, 0);
        }

        private IEnumerator Fetch(string url, Action<UnityWebRequest> done)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SendWebRequest();
            while (!request.isDone)
            {
                yield return null;
            }
            bool failed = !string.IsNullOrEmpty(request.error) || request.isNetworkError || request.isHttpError;
            if (failed)
            {
                LogHelper.LogWarning("DownLoadAssetBundleManager: cannot read ", url, " ", request.error);
            }
            done(failed ? null : request);
        }

        /// <summary>
        /// Whole-game packs are not offered by the content server, so there is none to fetch.
        /// </summary>
        public bool IsNeedUpdateGamePackage()
        {
            return false;
        }

        public void UpdateGameWholePackagesOnBackground()
        {
        }

        /// <summary>
        /// Ends the update: no callback of this check is called any more.
        /// </summary>
        public void UnUpdate()
        {
            StopAllCoroutines();
            mFinish = null;
            mError = null;
        }

        private void Finish(bool isUpdate, uint size)
        {
            if (mFinish != null)
            {
                mFinish(isUpdate, size);
            }
        }

        private void Error(string error)
        {
            if (mError != null)
            {
                mError(error);
            }
        }
    }
}
