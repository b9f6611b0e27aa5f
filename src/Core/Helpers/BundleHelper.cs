/*
 * Maps asset paths to bundle names through an XML resource list and a bundle manifest, loads the
 * bundles through a shared BundleLoad component and BundleCache, and hands the loaded objects to
 * callers. LoadResourceConfig must run first: it parses the list into mResABInfoDic and then loads
 * the manifest into mABManifest, and until both are set every load reports failure. The callback
 * loaders count the dependency bundles and the main bundle and load the asset once all have
 * arrived, either directly or as an AssetBundleRequest that Update completes later. Loaded objects
 * are mapped to their bundle, and bundles carry a use count, so RemoveObjectsDepends can release a
 * bundle when its count runs out. ClearLocalCacheAB deletes the bundle files on disk that the
 * stored manifest lists.
 */
using Civilization.Core.Asset;
using static Civilization.GameLogic.API;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.XML;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using API = Civilization.GameLogic.API;

namespace Civilization.Core.Helpers
{
    public class BundleHelper
    {
        /// <summary>
        /// One entry of the resource list: AssetName keeps the full path as written in the XML,
        /// which is the name passed to the bundle's LoadAsset, and ABName is the bundle that holds
        /// it.
        /// </summary>
        private class AssetBundleInfo
        {
            public string ABName = string.Empty;
            public string AssetName = string.Empty;
        }

        /// <summary>
        /// A pending asynchronous asset load, queued in mABRequestInfoList by LoadAssetObject and
        /// finished by Update, which runs the callback and then clears the entry.
        /// </summary>
        private class ABRequestInfo
        {
            /// <summary>
            /// Receives the loaded object, or null, together with OrignFileName when Update
            /// finishes this request.
            /// </summary>
            public BundleHelper.OnLoadCallBack lCallback;

            public AssetBundleRequest ABRequest;

            /// <summary>
            /// Bundle name that PushObjects maps the loaded object to when the request completes.
            /// </summary>
            public string ABName = string.Empty;

            /// <summary>
            /// The resource key the caller asked for, which is passed back to the callback rather
            /// than the asset path.
            /// </summary>
            public string OrignFileName = string.Empty;

            /// <summary>
            /// Builds a fresh entry on every call; nothing is pooled or reused.
            /// </summary>
            public static BundleHelper.ABRequestInfo GetAbRequestLoadInfo(AssetBundleRequest abRequest, BundleHelper.OnLoadCallBack lCallback, string orignFileName, string abName)
            {
                BundleHelper.ABRequestInfo aBRequestInfo = new BundleHelper.ABRequestInfo();
                aBRequestInfo.ABRequest = abRequest;
                aBRequestInfo.ABName = abName;
                aBRequestInfo.OrignFileName = orignFileName;
                aBRequestInfo.lCallback = lCallback;
                return aBRequestInfo;
            }

            /// <summary>
            /// Counts a missing request as finished, so Update removes such an entry at once
            /// instead of waiting on it forever.
            /// </summary>
            public bool bAbRequestLoadOK
            {
                get
                {
                    if (null == this.ABRequest)
                    {
                        return true;
                    }
                    return this.ABRequest.isDone;
                }
            }

            /// <summary>
            /// Stays null until the request is done, so reading it early never blocks on the load.
            /// </summary>
            public UnityEngine.Object oAsset
            {
                get
                {
                    if (null == this.ABRequest)
                    {
                        return null;
                    }
                    if (!this.ABRequest.isDone)
                    {
                        return null;
                    }
                    return this.ABRequest.asset;
                }
            }

            /// <summary>
            /// Reads asset without checking isDone; Update calls this only once bAbRequestLoadOK is
            /// true. A missing request yields a null object but still invokes the callback.
            /// </summary>
            public void Execute()
            {
                if (this.lCallback != null)
                {
                    UnityEngine.Object o = null;
                    if (null != this.ABRequest)
                    {
                        o = this.ABRequest.asset;
                    }
                    this.lCallback(o, this.OrignFileName);
                }
            }

            /// <summary>
            /// Clears every reference after Update has removed the entry, so a finished request
            /// keeps neither the callback nor the request alive.
            /// </summary>
            public void Dispose()
            {
                this.ABName = string.Empty;
                this.lCallback = null;
                this.OrignFileName = string.Empty;
                this.ABRequest = null;
            }
        }

        /// <summary>
        /// Called with null whenever a lookup or load fails, so callbacks must handle a null
        /// object; the second argument is always the key the caller passed in.
        /// </summary>
        public delegate void OnLoadCallBack(UnityEngine.Object o, string strOrignFileName);

        private const string SHADER_NAME = "shader.unity3d";

        /// <summary>
        /// Pending asynchronous requests; only Update removes entries, so Update must be called for
        /// queued callbacks to run.
        /// </summary>
        private static List<BundleHelper.ABRequestInfo> mABRequestInfoList = new List<BundleHelper.ABRequestInfo>(16);

        /// <summary>
        /// Resource key to bundle info, built by ParsingResListXml; stays null until the first
        /// parse and is cleared at the start of each later parse.
        /// </summary>
        private static Dictionary<string, BundleHelper.AssetBundleInfo> mResABInfoDic = null;

        /// <summary>
        /// Shader name to shader, filled by LoadShader from a bundle that is already cached.
        /// </summary>
        private static Dictionary<string, Shader> mResShaderDic = new Dictionary<string, Shader>();

        /// <summary>
        /// Bundle manifest used for dependency lists and hash checks; every lookup treats a null
        /// manifest as not ready.
        /// </summary>
        private static AssetBundleManifest mABManifest = null;

        /// <summary>
        /// Replaced only when the resource list has a Version attribute; the default gives a Major
        /// of 0, so Version returns "0" until then.
        /// </summary>
        private static System.Version mVersion = new System.Version();

        /// <summary>
        /// Loaded object to the bundle it came from; PushObjects keeps the first bundle recorded
        /// for an object.
        /// </summary>
        private static Dictionary<UnityEngine.Object, string> mObjectsToDepends = new Dictionary<UnityEngine.Object, string>();

        /// <summary>
        /// Bundle name to use count, raised by RefDepends and lowered by RemoveObjectsDepends,
        /// which clears the bundle from BundleCache when the count would drop below one.
        /// </summary>
        private static Dictionary<string, int> mDependsToTimes = new Dictionary<string, int>();

        /// <summary>
        /// Created on first use by BundleLoadIns; all bundle and XML reads in this class go through
        /// this one component.
        /// </summary>
        private static BundleLoad _bundleLoadIns;

        private static string ResConfigName
        {
            get
            {
                return "ResourceInfoList.xml";
            }
        }

        private static string ABConfigName
        {
            get
            {
                return "AssetBundles";
            }
        }

        /// <summary>
        /// Only the major part is returned, so a list declaring 3.2.1 gives "3".
        /// </summary>
        public static string Version
        {
            get
            {
                if (BundleHelper.mVersion != null)
                {
                    return BundleHelper.mVersion.Major.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the root object by name, or creates it with the same name, and then adds a new
        /// BundleLoad to it; the result is cached in _bundleLoadIns so later calls return that same
        /// component.
        /// </summary>
        private static BundleLoad BundleLoadIns
        {
            get
            {
                if (BundleHelper._bundleLoadIns == null)
                {
                    GameObject gameObject = GameObject.Find(API.StringHelper.StringBuilder(new object[]
                    {
                        "Bundle",
                        "Load",
                        "Root"
                    }));
                    if (gameObject == null)
                    {
                        gameObject = new GameObject(API.StringHelper.StringBuilder(new object[]
                        {
                            "Bundle",
                            "Load",
                            "Root"
                        }));
                    }
                    BundleHelper._bundleLoadIns = gameObject.AddComponent<BundleLoad>();
                }
                return BundleHelper._bundleLoadIns;
            }
        }

        /// <summary>
        /// The bundle list comes from the manifest on disk, so if that file is missing or
        /// unreadable nothing at all is deleted, not even the resource list.
        /// </summary>
        public static void ClearLocalCacheAB()
        {
            string assetbundletPath = LaunchInfo.GetAssetbundletPath(ABConfigName);
            if (!File.Exists(assetbundletPath))
            {
                return;
            }
            // Loads the manifest bundle straight from disk rather than through BundleLoadIns,
            // independent of mABManifest.
            AssetBundle assetBundle = AssetBundle.LoadFromFile(assetbundletPath);
            if (null == assetBundle)
            {
                return;
            }
            AssetBundleManifest assetBundleManifest = assetBundle.LoadAsset(API.StringHelper.StringBuilder(new object[]
            {
                "AssetBundle",
                "Manifest"
            })) as AssetBundleManifest;
            // Unload(false) frees the bundle but keeps the loaded manifest object usable for the
            // loop below.
            assetBundle.Unload(false);
            assetBundle = null;
            if (null == assetBundleManifest)
            {
                return;
            }
            string[] allAssetBundles = assetBundleManifest.GetAllAssetBundles();
            if (allAssetBundles == null)
            {
                return;
            }
            int bundleCount = allAssetBundles.Length;
            // Empty names are skipped; each listed bundle file is deleted through DeleteFile, so
            // one failure is logged and does not stop the rest.
            for (int i = 0; i < bundleCount; i++)
            {
                if (!string.IsNullOrEmpty(allAssetBundles[i]))
                {
                    string bundlePath = LaunchInfo.GetAssetbundletPath(allAssetBundles[i]);
                    BundleHelper.DeleteFile(bundlePath);
                }
            }
            // The manifest file goes after the bundles because their names were read from it; the
            // resource list and the ".xml" file follow.
            BundleHelper.DeleteFile(assetbundletPath);
            BundleHelper.DeleteFile(LaunchInfo.GetAssetbundletPath(ResConfigName));
            BundleHelper.DeleteFile(LaunchInfo.GetAssetbundletPath(API.StringHelper.StringBuilder(new object[]
            {
                ABConfigName,
                ".xml"
            })));
        }

        /// <summary>
        /// Swallows and logs any exception from the delete, so callers go on with the next file.
        /// </summary>
        private static void DeleteFile(string pathFile)
        {
            try
            {
                if (File.Exists(pathFile))
                {
                    File.Delete(pathFile);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(new object[]
                {
                    e.ToString()
                });
            }
        }

        /// <summary>
        /// Starts the startup chain: read XML, parse it, load the manifest, then run callBack;
        /// callBack is passed along rather than stored.
        /// </summary>
        public static void LoadResourceConfig(Action callBack)
        {
            BundleLoadIns.ReadResourceListXml(ResConfigName, new BundleLoad.OnABConfigCallBack(BundleHelper.OnResourceConfigCallBack), callBack);
        }

        /// <summary>
        /// callBack runs in both branches, so the caller always continues; after a failed parse the
        /// manifest is not loaded and every asset lookup then fails.
        /// </summary>
        private static void OnResourceConfigCallBack(string content, Action callBack)
        {
            if (BundleHelper.ParsingResListXml(content, ref BundleHelper.mResABInfoDic))
            {
                BundleHelper.LoadAssetBundleManifest(callBack);
            }
            else
            {
                Debug.LogWarning("ResourceInfo.xml Erorr!!" + content);
                if (callBack != null)
                {
                    callBack();
                }
            }
        }

        /// <summary>
        /// callBack travels as the first element of the args array and comes back in
        /// OnAssetBundleManifestCallBack.
        /// </summary>
        private static void LoadAssetBundleManifest(Action callBack)
        {
            BundleHelper.BundleLoadIns.LoadAB(BundleHelper.ABConfigName, new BundleLoad.OnBundleCallBack(BundleHelper.OnAssetBundleManifestCallBack), new object[]
            {
                callBack
            });
        }

        /// <summary>
        /// If the manifest bundle fails to load, mABManifest keeps its earlier value, null on a
        /// first run, and callBack still runs.
        /// </summary>
        private static void OnAssetBundleManifestCallBack(AssetBundle ab, params object[] args)
        {
            if (null != ab)
            {
                BundleHelper.mABManifest = (ab.LoadAsset(API.StringHelper.StringBuilder(new object[]
                {
                    "AssetBundle",
                    "Manifest"
                })) as AssetBundleManifest);
                // Unload(false) releases the manifest bundle while the AssetBundleManifest already
                // loaded from it stays usable.
                ab.Unload(false);
                ab = null;
            }
            // Recovers the callBack packed by LoadAssetBundleManifest; anything other than an
            // Action in the first slot is only logged as a warning.
            Action action = null;
            if (args != null && args.Length > 0)
            {
                action = (args[0] as Action);
            }
            if (action != null)
            {
                action();
            }
            else
            {
                LogHelper.LogWarning(new object[]
                {
                    "OnAssetBundleManifestCallBack 无回调返回,严重错误!!!!!!!!!!"
                });
            }
        }

        /// <summary>
        /// Returns false for empty input, input with no '&lt;', or any exception; all exceptions
        /// are caught and logged here. The dictionary is cleared before parsing, so a failure part
        /// way leaves it partly filled.
        /// </summary>
        private static bool ParsingResListXml(string xml, ref Dictionary<string, BundleHelper.AssetBundleInfo> resABInfoDic)
        {
            bool result;
            try
            {
                if (string.IsNullOrEmpty(xml))
                {
                    Debug.LogWarning("ResourceInfo.xml is null");
                    result = false;
                }
                else
                {
                    // Passed by ref so the static field itself is created when it is still null.
                    if (resABInfoDic == null)
                    {
                        resABInfoDic = new Dictionary<string, BundleHelper.AssetBundleInfo>();
                    }
                    resABInfoDic.Clear();
                    // Any text before the first '<' is dropped, so a prefix before the XML
                    // declaration does not break the parser.
                    int xmlStart = xml.IndexOf('<');
                    if (xmlStart < 0)
                    {
                        LogHelper.LogWarning(new object[]
                        {
                            "ParsingResListXml Content error"
                        });
                        result = false;
                    }
                    else
                    {
                        string xmlText = xml.Substring(xmlStart);
                        xmlText = xmlText.Trim();
                        XMLParser xMLParser = new XMLParser();
                        XMLNode xMLNode = xMLParser.Parse(xmlText);
                        XMLNodeList xMLNodeList = (XMLNodeList)xMLNode["Assets"];
                        XMLNode node = xMLNode.GetNode(API.StringHelper.StringBuilder(new object[]
                        {
                            "Assets",
                            ">",
                            0
                        }));
                        // The Version attribute is read from the first node under Assets; a
                        // malformed version string makes System.Version throw, which fails the
                        // whole parse.
                        string versionText = string.Empty;
                        if (null != node)
                        {
                            versionText = node.GetValue("@Version");
                            if (!string.IsNullOrEmpty(versionText))
                            {
                                BundleHelper.mVersion = new System.Version(versionText);
                            }
                        }
                        LogHelper.LogWarning(new object[]
                        {
                            "BundleHelper Version = ",
                            versionText
                        });
                        // Walks each group node under the root's Assets list and each asset node
                        // inside it; null entries are skipped.
                        for (int i = 0; i < xMLNodeList.Count; i++)
                        {
                            XMLNode groupNode = xMLNodeList[i] as XMLNode;
                            if (!(null == groupNode))
                            {
                                XMLNodeList nodeList = groupNode.GetNodeList("Assets");
                                if (nodeList != null)
                                {
                                    for (int j = 0; j < nodeList.Count; j++)
                                    {
                                        XMLNode assetNode = nodeList[j] as XMLNode;
                                        if (null != assetNode)
                                        {
                                            BundleHelper.AssetBundleInfo assetBundleInfo = new BundleHelper.AssetBundleInfo();
                                            assetBundleInfo.AssetName = assetNode.GetValue("@Asset");
                                            // Lowercased here, and every later manifest and cache
                                            // lookup by ABName uses this form.
                                            assetBundleInfo.ABName = assetNode.GetValue("@BName").ToLower();
                                            // The key drops the resource root and the extension,
                                            // so "Assets/Resources/UI/Icon.prefab" becomes
                                            // "UI/Icon.prefab" and then, with the last dot at
                                            // index 7, "UI/Icon".
                                            string assetKey = assetBundleInfo.AssetName;
                                            assetKey = assetKey.Replace("Assets/Resources/", string.Empty);
                                            int dotIndex = assetKey.LastIndexOf('.');
                                            // An asset path with no dot gives an index of -1,
                                            // which makes Remove throw, so the whole parse returns
                                            // false.
                                            assetKey = assetKey.Remove(dotIndex, assetKey.Length - dotIndex);
                                            if (!string.IsNullOrEmpty(assetKey))
                                            {
                                                // On a duplicate key the later entry replaces the
                                                // earlier one and a warning is logged.
                                                if (resABInfoDic.ContainsKey(assetKey))
                                                {
                                                    resABInfoDic[assetKey] = assetBundleInfo;
                                                    LogHelper.LogWarning(new object[]
                                                    {
                                                        "AssetbundleInfo key repeat!!!" + assetKey
                                                    });
                                                }
                                                else
                                                {
                                                    resABInfoDic.Add(assetKey, assetBundleInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Reached only after every entry was read without an exception; a list
                        // with no asset entries still returns true with an empty dictionary.
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(new object[]
                {
                    "BundleHelper::ParsingResListXml --> ",
                    ex.ToString()
                });
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Passes the bundle name straight to BundleCache; no state in this class changes.
        /// </summary>
        public static void CacheAssetBundle(string abName)
        {
            BundleCache.AddComCacheRes(abName);
        }

        /// <summary>
        /// Keys are resource keys without extension, as built by ParsingResListXml, not full asset
        /// paths.
        /// </summary>
        public static bool IsContainAsset(string strFileName)
        {
            return !(null == BundleHelper.mABManifest) && BundleHelper.mResABInfoDic != null && BundleHelper.mResABInfoDic.ContainsKey(strFileName);
        }

        /// <summary>
        /// Each key that contains strFileName as a substring is added to the list.
        /// </summary>
        public static List<string> IsContainAssePath(string strFileName)
        {
            // Returns null, not an empty list, when the config or manifest is not loaded, so
            // callers can tell not ready from no match.
            if (null == BundleHelper.mABManifest || BundleHelper.mResABInfoDic == null)
            {
                return null;
            }
            List<string> list = new List<string>();
            foreach (string current in BundleHelper.mResABInfoDic.Keys)
            {
                if (current.Contains(strFileName))
                {
                    list.Add(current);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null after having already called lCallback with null, so callers only return and
        /// must not call it again. The three checks are: config and key present, entry not null,
        /// and bundle known to the manifest.
        /// </summary>
        private static BundleHelper.AssetBundleInfo CheckAssetVaild(string strFileName, BundleHelper.OnLoadCallBack lCallback)
        {
            // Assumes mResABInfoDic is set whenever mABManifest is, which the load order in
            // OnResourceConfigCallBack gives; otherwise this throws and the caller's catch reports
            // failure.
            if (null == BundleHelper.mABManifest || !BundleHelper.mResABInfoDic.ContainsKey(strFileName))
            {
                LogHelper.LogWarning(new object[]
                {
                    API.StringHelper.StringBuilder(new object[]
                    {
                        "A", ":", ":", "mABManifest", " ", "is", " ", "null", " ", "or", " ", "mResABInfoDic", " ", "not", " ", "has", " ", "this", " ", "path", "!", strFileName
                    })
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return null;
            }
            BundleHelper.AssetBundleInfo assetBundleInfo = BundleHelper.mResABInfoDic[strFileName];
            if (assetBundleInfo == null)
            {
                LogHelper.LogWarning(new object[]
                {
                    API.StringHelper.StringBuilder(new object[]
                    {
                        "A",
                        ":",
                        ":",
                        "LoadAsset",
                        ":",
                        "abInfo",
                        " ",
                        "is",
                        " ",
                        "null",
                        "!",
                        strFileName
                    })
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return null;
            }
            // A bundle name the manifest does not list gives an invalid hash, which catches an
            // entry whose bundle name is wrong in the XML.
            if (!BundleHelper.mABManifest.GetAssetBundleHash(assetBundleInfo.ABName).isValid)
            {
                LogHelper.LogWarning(new object[]
                {
                    API.StringHelper.StringBuilder(new object[]
                    {
                        "A",
                        ":",
                        ":",
                        "hash",
                        " ",
                        "is",
                        " ",
                        "null",
                        "!",
                        strFileName
                    })
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return null;
            }
            return assetBundleInfo;
        }

        public static void LoadShader(string shaderName, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false, LoadingInfo loadInfo = null)
        {
            // mResShaderDic is only filled in the branch where the bundle is already cached. On
            // the first load of the bundle, the result is not added to the dictionary.
            if (BundleHelper.mResShaderDic.ContainsKey(shaderName))
            {
                lCallback(BundleHelper.mResShaderDic[shaderName], shaderName);
            }
            else
            {
                // The bundle name is the literal that SHADER_NAME holds.
                AssetBundle shaderbundle = BundleCache.GetBundleCache("shader.unity3d");
                if (null == shaderbundle)
                {
                    // First load of the shader bundle: the bundle is cached and the one named
                    // shader is loaded directly, so the next call goes through the cached-bundle
                    // branch below.
                    BundleHelper.BundleLoadIns.LoadAB("shader.unity3d", delegate(AssetBundle ab, object[] args)
                    {
                        shaderbundle = ab;
                        if (null != shaderbundle)
                        {
                            BundleCache.SetBundleCache("shader.unity3d", shaderbundle);
                            UnityEngine.Object @object = shaderbundle.LoadAsset(shaderName);
                            if (@object != null)
                            {
                                lCallback(@object, shaderName);
                            }
                            else
                            {
                                lCallback(null, shaderName);
                            }
                        }
                        else
                        {
                            // If the bundle itself fails to load, the shader is looked up among
                            // those already loaded by the engine instead of giving up.
                            Shader foundShader = Shader.Find(shaderName);
                            lCallback(foundShader, shaderName);
                        }
                    }, null);
                }
                else
                {
                    // Every shader in the bundle is cached by name at once, so later calls for any
                    // of them are answered from mResShaderDic without touching the bundle.
                    Shader[] array = shaderbundle.LoadAllAssets<Shader>();
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (null != array[i])
                        {
                            if (!BundleHelper.mResShaderDic.ContainsKey(array[i].name))
                            {
                                BundleHelper.mResShaderDic.Add(array[i].name, array[i]);
                            }
                            else
                            {
                                BundleHelper.mResShaderDic[array[i].name] = array[i];
                            }
                        }
                    }
                    // A name that is not in the bundle still ends with the callback receiving
                    // null.
                    if (BundleHelper.mResShaderDic.ContainsKey(shaderName))
                    {
                        Shader shader = BundleHelper.mResShaderDic[shaderName];
                        lCallback(shader, shaderName);
                    }
                    else
                    {
                        lCallback(null, shaderName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the load has started, not when the asset exists; the object arrives
        /// only through lCallback, possibly after Update for asynchronous loads. On false the
        /// callback has already received null.
        /// </summary>
        public static bool LoadAsset(string strFileName, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false, LoadingInfo loadInfo = null)
        {
            try
            {
                BundleHelper.AssetBundleInfo ABInfo = BundleHelper.CheckAssetVaild(strFileName, lCallback);
                if (ABInfo == null)
                {
                    return false;
                }
                // mMainAB and finishedCount are captured by the callbacks below and shared by all
                // of them, so all loads of one call see the same counter.
                AssetBundle mMainAB = null;
                int finishedCount = 0;
                // The load fires when finishedCount reaches count + 1: one tick per dependency
                // plus one for the main bundle. With 3 dependencies, 1 of them cached, and a
                // cached main bundle, the count is 2 after the synchronous part and the second
                // callback raises it to 4.
                int count = 0;
                // All dependencies come from the manifest, both direct and indirect, so each is
                // loaded before the main bundle's asset is read.
                string[] allDependencies = BundleHelper.mABManifest.GetAllDependencies(ABInfo.ABName);
                if (allDependencies != null && allDependencies.Length > 0)
                {
                    count = allDependencies.Length;
                    for (int i = 0; i < count; i++)
                    {
                        string strDepend = allDependencies[i];
                        // A cached dependency is counted right away; only missing ones start a
                        // load.
                        AssetBundle bundleCache = BundleCache.GetBundleCache(allDependencies[i]);
                        if (null == bundleCache)
                        {
                            // A failed dependency is logged and still counted, so the main asset
                            // is loaded anyway, possibly without all it needs.
                            BundleHelper.BundleLoadIns.LoadAB(strDepend, delegate(AssetBundle ab, object[] args)
                            {
                                if (null != ab)
                                {
                                    BundleCache.SetBundleCache(strDepend, ab);
                                }
                                else
                                {
                                    LogHelper.LogError(new object[]
                                    {
                                        API.StringHelper.StringBuilder(new object[]
                                        {
                                            "A",
                                            ":",
                                            ":",
                                            "LoadAsset",
                                            " ",
                                            "加载依赖资源失败",
                                            "strFileName",
                                            "：",
                                            strFileName,
                                            "     ",
                                            "strDepend",
                                            ":",
                                            strDepend
                                        })
                                    });
                                }
                                finishedCount++;
                                // Since each event adds exactly one, only the last one to arrive
                                // sees count + 1, so LoadAssetObject runs once per call.
                                if (finishedCount == count + 1)
                                {
                                    // The main bundle may not have been recorded in mMainAB when
                                    // this dependency finishes last, so it is looked up in the
                                    // cache again.
                                    if (null == mMainAB)
                                    {
                                        mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                                    }
                                    BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                                }
                            }, null);
                        }
                        else
                        {
                            finishedCount++;
                        }
                    }
                }
                // The main bundle step runs after the dependency loop and counts as the final tick
                // when every dependency was already cached.
                mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                if (null != mMainAB)
                {
                    // The use count is taken on the main bundle name only; dependency bundles get
                    // no count here.
                    BundleHelper.RefDepends(ABInfo.ABName);
                    finishedCount++;
                    if (finishedCount == count + 1)
                    {
                        BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                    }
                }
                else
                {
                    // The count is taken even if this load fails, and then LoadAssetObject reports
                    // the null bundle through lCallback.
                    BundleHelper.BundleLoadIns.LoadAB(ABInfo.ABName, delegate(AssetBundle ab, object[] args)
                    {
                        if (null != ab)
                        {
                            mMainAB = ab;
                            BundleCache.SetBundleCache(ABInfo.ABName, mMainAB);
                        }
                        BundleHelper.RefDepends(ABInfo.ABName);
                        finishedCount++;
                        if (finishedCount == count + 1)
                        {
                            if (null == mMainAB)
                            {
                                mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                            }
                            BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                        }
                    }, new object[0]);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported to lCallback with null and makes the method return
                // false.
                LogHelper.LogWarning(new object[]
                {
                    ex.ToString()
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same counting scheme as the untyped LoadAsset, but the asset is loaded through
        /// LoadAssetObject&lt;T&gt;, so only an asset of type T is returned under that name.
        /// </summary>
        public static bool LoadAsset<T>(string strFileName, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false, LoadingInfo loadInfo = null) where T : UnityEngine.Object
        {
            try
            {
                BundleHelper.AssetBundleInfo ABInfo = BundleHelper.CheckAssetVaild(strFileName, lCallback);
                if (ABInfo == null)
                {
                    return false;
                }
                AssetBundle mMainAB = null;
                int finishedCount = 0;
                int count = 0;
                string[] allDependencies = BundleHelper.mABManifest.GetAllDependencies(ABInfo.ABName);
                if (allDependencies != null && allDependencies.Length > 0)
                {
                    count = allDependencies.Length;
                    for (int i = 0; i < count; i++)
                    {
                        string strDepend = allDependencies[i];
                        AssetBundle bundleCache = BundleCache.GetBundleCache(allDependencies[i]);
                        if (null == bundleCache)
                        {
                            BundleHelper.BundleLoadIns.LoadAB(strDepend, delegate(AssetBundle ab, object[] args)
                            {
                                if (null != ab)
                                {
                                    BundleCache.SetBundleCache(strDepend, ab);
                                }
                                else
                                {
                                    LogHelper.LogWarning(new object[]
                                    {
                                        API.StringHelper.StringBuilder(new object[]
                                        {
                                            "A",
                                            ":",
                                            ":",
                                            "LoadAsset",
                                            " ",
                                            "加载依赖资源失败",
                                            "strFileName",
                                            "：",
                                            strFileName,
                                            "     ",
                                            "strDepend",
                                            ":",
                                            strDepend
                                        })
                                    });
                                }
                                finishedCount++;
                                if (finishedCount == count + 1)
                                {
                                    if (null == mMainAB)
                                    {
                                        mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                                    }
                                    BundleHelper.LoadAssetObject<T>(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                                }
                            }, null);
                        }
                        else
                        {
                            finishedCount++;
                        }
                    }
                }
                mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                if (null != mMainAB)
                {
                    BundleHelper.RefDepends(ABInfo.ABName);
                    finishedCount++;
                    if (finishedCount == count + 1)
                    {
                        BundleHelper.LoadAssetObject<T>(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                    }
                }
                else
                {
                    BundleHelper.BundleLoadIns.LoadAB(ABInfo.ABName, delegate(AssetBundle ab, object[] args)
                    {
                        if (null != ab)
                        {
                            mMainAB = ab;
                            BundleCache.SetBundleCache(ABInfo.ABName, mMainAB);
                        }
                        BundleHelper.RefDepends(ABInfo.ABName);
                        finishedCount++;
                        if (finishedCount == count + 1)
                        {
                            if (null == mMainAB)
                            {
                                mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                            }
                            BundleHelper.LoadAssetObject<T>(strFileName, mMainAB, ABInfo, lCallback, bAsync, loadInfo);
                        }
                    }, new object[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogWarning(new object[]
                {
                    ex.ToString()
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same load and callback as LoadAsset, and also reads every Sprite from the main
        /// bundle. The array returned is whatever resultSpriteArray holds when this method returns;
        /// a value set later inside a callback does not reach the caller. No LoadingInfo is passed
        /// on.
        /// </summary>
        public static Sprite[] LoadSpriteArrayAsset(string strFileName, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false)
        {
            Sprite[] resultSpriteArray = null;
            try
            {
                BundleHelper.AssetBundleInfo ABInfo = BundleHelper.CheckAssetVaild(strFileName, lCallback);
                if (ABInfo == null)
                {
                    resultSpriteArray = null;
                }
                else
                {
                    AssetBundle mMainAB = null;
                    int finishedCount = 0;
                    int count = 0;
                    string[] allDependencies = BundleHelper.mABManifest.GetAllDependencies(ABInfo.ABName);
                    if (allDependencies != null && allDependencies.Length > 0)
                    {
                        count = allDependencies.Length;
                        for (int i = 0; i < count; i++)
                        {
                            string strDepend = allDependencies[i];
                            AssetBundle bundleCache = BundleCache.GetBundleCache(allDependencies[i]);
                            if (null == bundleCache)
                            {
                                BundleHelper.BundleLoadIns.LoadAB(strDepend, delegate(AssetBundle ab, object[] args)
                                {
                                    if (null != ab)
                                    {
                                        BundleCache.SetBundleCache(strDepend, ab);
                                    }
                                    else
                                    {
                                        LogHelper.LogWarning(new object[]
                                        {
                                            API.StringHelper.StringBuilder(new object[]
                                            {
                                                "A",
                                                ":",
                                                ":",
                                                "LoadAsset",
                                                " ",
                                                "加载依赖资源失败",
                                                "strFileName",
                                                "：",
                                                strFileName,
                                                "     ",
                                                "strDepend",
                                                ":",
                                                strDepend
                                            })
                                        });
                                    }
                                    finishedCount++;
                                    if (finishedCount == count + 1)
                                    {
                                        if (null == mMainAB)
                                        {
                                            mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                                        }
                                        BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, null);
                                        // Reads every Sprite in the bundle, not only those of
                                        // strFileName.
                                        resultSpriteArray = (null != mMainAB) ? mMainAB.LoadAllAssets<Sprite>() : null;
                                    }
                                }, null);
                            }
                            else
                            {
                                finishedCount++;
                            }
                        }
                    }
                    mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                    if (null != mMainAB)
                    {
                        BundleHelper.RefDepends(ABInfo.ABName);
                        finishedCount++;
                        if (finishedCount == count + 1)
                        {
                            BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, null);
                            // In this branch the main bundle is already cached, so the array is
                            // set before the method returns.
                            resultSpriteArray = mMainAB.LoadAllAssets<Sprite>();
                        }
                    }
                    else
                    {
                        BundleHelper.BundleLoadIns.LoadAB(ABInfo.ABName, delegate(AssetBundle ab, object[] args)
                        {
                            if (null != ab)
                            {
                                mMainAB = ab;
                                BundleCache.SetBundleCache(ABInfo.ABName, mMainAB);
                            }
                            BundleHelper.RefDepends(ABInfo.ABName);
                            finishedCount++;
                            if (finishedCount == count + 1)
                            {
                                if (null == mMainAB)
                                {
                                    mMainAB = BundleCache.GetBundleCache(ABInfo.ABName);
                                }
                                BundleHelper.LoadAssetObject(strFileName, mMainAB, ABInfo, lCallback, bAsync, null);
                                resultSpriteArray = (null != mMainAB) ? mMainAB.LoadAllAssets<Sprite>() : null;
                            }
                        }, new object[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogWarning(new object[]
                {
                    ex.ToString()
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return null;
            }
            // Null when the entry check failed, in which case lCallback has already received null.
            return resultSpriteArray;
        }

        /// <summary>
        /// Synchronous variant: dependencies and the main bundle are loaded at once through
        /// BundleLoad and the object is returned directly; no callback is used and failures only
        /// log and return null.
        /// </summary>
        public static UnityEngine.Object LoadAsset(string strFileName)
        {
            try
            {
                // Unlike CheckAssetVaild, these checks only log; there is no callback to notify.
                if (null == BundleHelper.mABManifest || !BundleHelper.mResABInfoDic.ContainsKey(strFileName))
                {
                    LogHelper.LogWarning(new object[]
                    {
                        API.StringHelper.StringBuilder(new object[]
                        {
                            "mABManifest",
                            " ",
                            "is",
                            " ",
                            "null",
                            "!",
                            strFileName
                        })
                    });
                    return null;
                }
                BundleHelper.AssetBundleInfo assetBundleInfo = BundleHelper.mResABInfoDic[strFileName];
                if (assetBundleInfo == null)
                {
                    LogHelper.LogWarning(new object[]
                    {
                        API.StringHelper.StringBuilder(new object[]
                        {
                            "LoadAsset",
                            ":",
                            "abInfo",
                            " ",
                            "is",
                            " ",
                            "null",
                            "!",
                            strFileName
                        })
                    });
                    return null;
                }
                if (!BundleHelper.mABManifest.GetAssetBundleHash(assetBundleInfo.ABName).isValid)
                {
                    LogHelper.LogWarning(new object[]
                    {
                        API.StringHelper.StringBuilder(new object[]
                        {
                            "hash",
                            " ",
                            "is",
                            " ",
                            "null",
                            "!",
                            strFileName
                        })
                    });
                    return null;
                }
                string[] allDependencies = BundleHelper.mABManifest.GetAllDependencies(assetBundleInfo.ABName);
                if (allDependencies != null && allDependencies.Length > 0)
                {
                    int dependencyCount = allDependencies.Length;
                    for (int i = 0; i < dependencyCount; i++)
                    {
                        string dependency = allDependencies[i];
                        // Only dependencies missing from BundleCache are loaded, each with the
                        // blocking LoadAB overload, and the result is cached even if it is null.
                        if (!BundleCache.HadBundleCache(dependency))
                        {
                            AssetBundle ab = BundleHelper.BundleLoadIns.LoadAB(dependency);
                            BundleCache.SetBundleCache(dependency, ab);
                        }
                    }
                }
                AssetBundle assetBundle = BundleCache.GetBundleCache(assetBundleInfo.ABName);
                // A null result from the load makes the next line throw, which is caught and turns
                // into a null return.
                if (null == assetBundle)
                {
                    assetBundle = BundleHelper.BundleLoadIns.LoadAB(assetBundleInfo.ABName);
                }
                UnityEngine.Object @object = assetBundle.LoadAsset(assetBundleInfo.AssetName);
                // Stored even when the bundle came from the cache, so the entry is rewritten with
                // the same bundle.
                BundleCache.SetBundleCache(assetBundleInfo.ABName, assetBundle);
                // Counts the main bundle and maps the object to it, the same bookkeeping the
                // callback loaders do, so RemoveObjectsDepends can release it later.
                BundleHelper.RefDepends(assetBundleInfo.ABName);
                BundleHelper.PushObjects(@object, assetBundleInfo.ABName);
                return @object;
            }
            catch (Exception ex)
            {
                LogHelper.LogWarning(new object[]
                {
                    ex.ToString()
                });
            }
            return null;
        }

        /// <summary>
        /// Must be called regularly for asynchronous loads to reach their callbacks; each call
        /// completes every request that has finished by then.
        /// </summary>
        public static void Update()
        {
            if (BundleHelper.mABRequestInfoList.Count == 0)
            {
                return;
            }
            // Walks backwards so RemoveAt does not shift entries still to be visited; requests a
            // callback adds are appended at the end and wait for the next call.
            for (int i = BundleHelper.mABRequestInfoList.Count - 1; i >= 0; i--)
            {
                BundleHelper.ABRequestInfo aBRequestInfo = BundleHelper.mABRequestInfoList[i];
                if (aBRequestInfo == null)
                {
                    BundleHelper.mABRequestInfoList.RemoveAt(i);
                }
                else if (aBRequestInfo.bAbRequestLoadOK)
                {
                    // The object is mapped to its bundle before the callback runs, so a callback
                    // that releases it at once finds the mapping.
                    BundleHelper.PushObjects(aBRequestInfo.oAsset, aBRequestInfo.ABName);
                    // The callback runs before the entry is removed and disposed, and it still has
                    // the request's asset and key.
                    aBRequestInfo.Execute();
                    BundleHelper.mABRequestInfoList.RemoveAt(i);
                    aBRequestInfo.Dispose();
                }
            }
        }

        /// <summary>
        /// Lowers the use count of the bundle the object came from; when the count is 1, the count
        /// entry is dropped and the bundle is cleared from BundleCache. The object's mapping is
        /// removed in both cases.
        /// </summary>
        public static void RemoveObjectsDepends(UnityEngine.Object oAsset)
        {
            if (oAsset == null)
            {
                return;
            }
            if (BundleHelper.mObjectsToDepends.ContainsKey(oAsset))
            {
                string dependName = BundleHelper.mObjectsToDepends[oAsset];
                if (BundleHelper.mDependsToTimes.ContainsKey(dependName))
                {
                    // Example: a bundle counted twice drops to 1 on the first release and is
                    // cleared on the second.
                    if (BundleHelper.mDependsToTimes[dependName] == 1)
                    {
                        BundleHelper.mDependsToTimes.Remove(dependName);
                        BundleCache.ClearBundleCache(dependName);
                    }
                    else
                    {
                        BundleHelper.mDependsToTimes[dependName]--;
                    }
                }
                BundleHelper.mObjectsToDepends.Remove(oAsset);
            }
        }

        /// <summary>
        /// Empties both tables so all bookkeeping starts over.
        /// </summary>
        public static void ClearAllDepends()
        {
            BundleHelper.mObjectsToDepends.Clear();
            BundleHelper.mDependsToTimes.Clear();
            // This drops every reference count and every cached bundle but the common ones,
            // whatever objects are still in use.
            BundleCache.ClearAllBundleCache();
        }

        /// <summary>
        /// Final step of the callback loaders: a null main bundle is reported as null to lCallback.
        /// Asynchronous loads are queued for Update; synchronous ones load, map the object to its
        /// bundle and call back at once.
        /// </summary>
        private static void LoadAssetObject(string strFileName, AssetBundle mMainAB, BundleHelper.AssetBundleInfo abInfo, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false, LoadingInfo loadInfo = null)
        {
            if (mMainAB == null)
            {
                LogHelper.LogWarning(new object[]
                {
                    API.StringHelper.StringBuilder(new object[]
                    {
                        "LoadAssetObject",
                        " ",
                        "mMainAB",
                        " ",
                        "is",
                        " ",
                        "null"
                    })
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return;
            }
            // For asynchronous loads, PushObjects and the callback are deferred to Update.
            if (bAsync)
            {
                AssetBundleRequest abRequest = mMainAB.LoadAssetAsync(abInfo.AssetName);
                BundleHelper.ABRequestInfo aBRequestInfo = BundleHelper.ABRequestInfo.GetAbRequestLoadInfo(abRequest, lCallback, strFileName, abInfo.ABName);
                BundleHelper.mABRequestInfoList.Add(aBRequestInfo);
                if (loadInfo != null)
                {
                    // The same request object is handed to loadInfo, next to the queued entry.
                    loadInfo.resReq = abRequest;
                }
            }
            else
            {
                // The asset is loaded by its full path from the XML, not by the lookup key.
                UnityEngine.Object @object = mMainAB.LoadAsset(abInfo.AssetName);
                BundleHelper.PushObjects(@object, abInfo.ABName);
                if (lCallback != null)
                {
                    lCallback(@object, strFileName);
                }
            }
        }

        /// <summary>
        /// Same as LoadAssetObject, but both branches load with the type filter T, so an asset of
        /// another type under that name yields null.
        /// </summary>
        private static void LoadAssetObject<T>(string strFileName, AssetBundle mMainAB, BundleHelper.AssetBundleInfo abInfo, BundleHelper.OnLoadCallBack lCallback, bool bAsync = false, LoadingInfo loadInfo = null) where T : UnityEngine.Object
        {
            if (mMainAB == null)
            {
                LogHelper.LogWarning(new object[]
                {
                    API.StringHelper.StringBuilder(new object[]
                    {
                        "LoadAssetObject",
                        " ",
                        "mMainAB",
                        " ",
                        "is",
                        " ",
                        "null"
                    })
                });
                if (lCallback != null)
                {
                    lCallback(null, strFileName);
                }
                return;
            }
            if (bAsync)
            {
                AssetBundleRequest abRequest = mMainAB.LoadAssetAsync<T>(abInfo.AssetName);
                BundleHelper.ABRequestInfo aBRequestInfo = BundleHelper.ABRequestInfo.GetAbRequestLoadInfo(abRequest, lCallback, strFileName, abInfo.ABName);
                BundleHelper.mABRequestInfoList.Add(aBRequestInfo);
                if (loadInfo != null)
                {
                    loadInfo.resReq = abRequest;
                }
            }
            else
            {
                // The synchronous branch loads the asset filtered by T, like the asynchronous one.
                UnityEngine.Object @object = mMainAB.LoadAsset<T>(abInfo.AssetName);
                BundleHelper.PushObjects(@object, abInfo.ABName);
                if (lCallback != null)
                {
                    lCallback(@object, strFileName);
                }
            }
        }

        /// <summary>
        /// Adds one use for the named bundle, starting at 1 for a new name; RemoveObjectsDepends is
        /// the only place that lowers it.
        /// </summary>
        private static void RefDepends(string strDepend)
        {
            if (BundleHelper.mDependsToTimes.ContainsKey(strDepend))
            {
                BundleHelper.mDependsToTimes[strDepend]++;
            }
            else
            {
                BundleHelper.mDependsToTimes.Add(strDepend, 1);
            }
        }

        /// <summary>
        /// Null objects and empty bundle names are ignored, so a failed load leaves no mapping.
        /// </summary>
        private static void PushObjects(UnityEngine.Object oAsset, string strDepends)
        {
            if (oAsset == null || strDepends == null || strDepends.Length == 0)
            {
                return;
            }
            // An object already mapped keeps its first bundle; later loads of the same object add
            // no new mapping.
            if (!BundleHelper.mObjectsToDepends.ContainsKey(oAsset))
            {
                BundleHelper.mObjectsToDepends.Add(oAsset, strDepends);
            }
        }
    }
}
