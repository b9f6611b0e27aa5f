/*
 * Caches and hands out game configuration serializers loaded from the XML resource folder. The
 * synchronous getters work out a file name from the requested type, using a static FileName field
 * or else a FileName property on a fresh instance. They may remap that name by world type or by a
 * keyword through relation tables, then serve it from one of two static dictionaries or load it
 * and store it there. The async getters only start a load and cache nothing here. Init should run
 * before the keyword-based methods, and Update drives a periodic sweep that destroys expired
 * entries.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.View;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using System.Reflection;
using PropertyInfo = System.Reflection.PropertyInfo;
using System.Collections.Generic;


namespace Civilization.GameLogic.Manager
{
    public class SerializerManager
    {
        /// <summary>
        /// Keyed by full path (XMLPath plus file name) and filled by the Serializer overload of
        /// Add; because it is static, every instance of the manager shares it.
        /// </summary>
        private static Dictionary<string, Serializer> mSerDic = new Dictionary<string, Serializer>();
        /// <summary>
        /// Keyed by the bare file name, not the full path, and filled only by GetXmlSerializer
        /// through the XmlSerializer overload of Add.
        /// </summary>
        private static Dictionary<string, XmlSerializer> mStraightXMLDic = new Dictionary<string, XmlSerializer>();
        /// <summary>
        /// Sweep interval in TimerCheckClear calls: the counter must reach 30 before a sweep runs,
        /// so the first sweep happens on call 31 and later ones every 30 calls.
        /// </summary>
        private static int CHECK_TOTAL = 30;
        private static int Check_Count = 0;
        public SerializerManager()
        {

        }

        /// <summary>
        /// Clones the loaded RelationSerializer asset with GameObject.Instantiate so the manager
        /// holds its own copy. If the asset fails to load, relationSerializer stays null and
        /// extendsHelper is not initialized, so keyword lookups fall back to the base file name.
        /// </summary>
        public void Init()
        {
            RelationSerializer rs = Helper.Asset.LoadAsset<RelationSerializer>(ResourceDefine.RelationSerializerPath);
            if (rs != null)
            {
                relationSerializer = GameObject.Instantiate(rs);
                extendsHelper.Init();
            }
        }


        /// <summary>
        /// Null until Init succeeds; the Combine methods check it before trying any keyword remap.
        /// </summary>
        private RelationSerializer relationSerializer;
        private DWorldRelationSer _worldRelationSer;

        /// <summary>
        /// Loaded lazily and reloaded whenever the held instance is null or reports empty data, so
        /// an emptied table is fetched again on the next access. A failed load is logged and
        /// returns null, which GetSerializer treats as no remapping.
        /// </summary>
        private DWorldRelationSer WorldRelationSer
        {
            get
            {
                if (_worldRelationSer == null || _worldRelationSer.DataIsEmpty())
                {
                    _worldRelationSer = API.Serial.GetXmlSerializer<DWorldRelationSer>(string.Empty);
                    if (_worldRelationSer == null)
                    {
                        LogHelper.LogError("Cant load WorldRelation.xml !");
                    }
                }

                return _worldRelationSer;
            }
        }


        /// <summary>
        /// Starts an asynchronous load of XMLPath plus T's FileName and reports through callback;
        /// nothing is cached here. T must expose a public static FileName field, because GetField's
        /// result is used without a null check and the object passed to GetValue is ignored only
        /// for static fields. An empty name starts no load, so callback is never called.
        /// </summary>
        public void GetSerializerAsync<T>(OnSerializerLoaded callback, VarStore varStore = null) where T : Serializer
        {
            Type type = typeof(T);
            FieldInfo fieldInfo = type.GetField("FileName");
            string uri = fieldInfo.GetValue("FileName") as string;
            if (!string.IsNullOrEmpty(uri))
            {
                Helper.Asset.LoadSerializerAsync(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, uri), callback, varStore);
            }
        }

        //合并配置
        public void GetCombineSerializerAsync<T>(OnSerializerLoaded callback, int KeyWord, VarStore varStore = null) where T : Serializer
        {
            Type type = typeof(T);
            FieldInfo fieldInfo = type.GetField("FileName");
            string uri = fieldInfo.GetValue("FileName") as string;
            if (relationSerializer != null)
            {
                // Keyword remap: if the relation table lists this file and maps KeyWord to a
                // non-empty name, that name replaces the base one; otherwise the base file is
                // loaded.
                RelationFile relationFile = relationSerializer.GetRelationFile(uri);
                if (relationFile != null)
                {
                    string name = relationFile.GetFileName(KeyWord);
                    if (!string.IsNullOrEmpty(name))
                    {
                        uri = name;
                    }
                }
            }

            if (!string.IsNullOrEmpty(uri))
            {
                Helper.Asset.LoadSerializerAsync(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, uri), callback, varStore);
            }
        }

        /// <summary>
        /// Resolves T's file name, remaps it for the current world type, then fetches the cached or
        /// freshly loaded instance through GetSerializerByFileName.
        /// </summary>
        public T GetSerializer<T>() where T : Serializer
        {
            Type type = typeof(T);

            string FileName = string.Empty;
            FieldInfo fieldInfo = type.GetField("FileName");
            if (fieldInfo != null)//有静态属性, 直接用
            {
                FileName = fieldInfo.GetValue("FileName") as string;
            }
            else//无静态属性,创建一个对象
            {
                // Without a FileName field, T needs a public parameterless constructor so a
                // throwaway instance can be created to read its FileName property; if neither
                // exists, FileName stays empty.
                T serial = Activator.CreateInstance(typeof(T)) as T;
                if (serial != null)
                {
                    Type serialType = serial.GetType();
                    PropertyInfo propertyInfo = serialType.GetProperty("FileName");
                    if (propertyInfo != null)
                    {
                        FileName = propertyInfo.GetValue(serial, null).ToString();
                    }
                    serialType = null;
                    propertyInfo = null;
                    serial = null;
                }
            }

            // The property getter runs twice here, and each access may trigger a reload when the
            // table reports empty data.
            if (WorldRelationSer != null)
            {
                // GetXmlName takes the base name and API.Role.WorldType and returns the name to
                // load, so the cache key below carries the world-specific file.
                FileName = WorldRelationSer.GetXmlName(FileName, API.Role.WorldType);
            }

            Serializer serializer = (Serializer)GetSerializerByFileName<T>(FileName);
            if (serializer != null)
            {
                return serializer as T;
            }

            return null;
        }

        /// <summary>
        /// The cache key is the full path. A hit is Reset and returned, while a missing or null
        /// entry falls through to a fresh load, which is Reset and stored via Add. If the cached
        /// object is not a T, the as cast yields null with nothing logged. The error is logged only
        /// when the load itself returns null.
        /// </summary>
        private T GetSerializerByFileName<T>(string FileName) where T : Serializer
        {
            string FilePath = API.StringHelper.StringBuilder(ResourceDefine.XMLPath, FileName);

            if (!string.IsNullOrEmpty(FilePath))
            {
                Serializer serializer = null;
                if (mSerDic.ContainsKey(FilePath))
                {
                    serializer = mSerDic[FilePath];
                    if (serializer != null)
                    {
                        // Reset is called on each hand-out, whether the object comes from the
                        // cache or from a fresh load, before it is returned.
                        serializer.Reset();
                        return serializer as T;
                    }
                }

                serializer = LoadSerializer(FilePath);
                if (serializer != null)
                {
                    serializer.Reset();
                    Add(FilePath, serializer);
                    return serializer as T;
                }
            }

            LogHelper.LogError(new object[] { FileName, "Has Exist,But the Value is null " });
            return null;
        }



        /// <summary>
        /// Same cache lookup as GetSerializerByFileName, but the caller supplies the full cache key
        /// directly, with no world-type remapping. A path built the same way shares the same
        /// dictionary entry.
        /// </summary>
        public T GetSerializer<T>(string FilePath) where T : Serializer
        {
            if (!string.IsNullOrEmpty(FilePath))
            {
                Serializer serializer = null;
                if (mSerDic.ContainsKey(FilePath))
                {
                    serializer = mSerDic[FilePath];
                    if (serializer != null)
                    {
                        serializer.Reset();
                        return serializer as T;
                    }
                }

                serializer = LoadSerializer(FilePath);
                if (serializer != null)
                {
                    serializer.Reset();
                    Add(FilePath, serializer);
                    return serializer as T;
                }
            }

            LogHelper.LogError(new object[] { FilePath, "Has Exist,But the Value is null " });
            return null;
        }

        /// <summary>
        /// Returns whatever Helper.Asset.LoadSerializer gives back; a null result makes every
        /// caller log an error and return null.
        /// </summary>
        private Serializer LoadSerializer(string FilePath)
        {
            Serializer load = Helper.Asset.LoadSerializer(FilePath);
            if (load != null)
            {
                return load;
            }
            return null;
        }

        /// <summary>
        /// The keyword is resolved to its file first, and the cache is checked and filled under
        /// that resolved path.
        /// </summary>
        public T GetCombineSerializer<T>(int KeyWord) where T : Serializer
        {
            Type type = typeof(T);
            FieldInfo fieldInfo = type.GetField("FileName");
            string fileName = fieldInfo.GetValue("FileName") as string;
            // When no keyword remap applies, the path built here from the base name is used
            // unchanged for both the lookup and the load.
            string FilePath = API.StringHelper.StringBuilder(ResourceDefine.XMLPath, fileName);
            if (!string.IsNullOrEmpty(FilePath))
            {
                Serializer serializer = null;
                if (relationSerializer != null)
                {
                    RelationFile relationFile = relationSerializer.GetRelationFile(fileName);
                    if (relationFile != null)
                    {
                        string name = relationFile.GetFileName(KeyWord);
                        if (!string.IsNullOrEmpty(name))
                        {
                            fileName = name;
                            FilePath = API.StringHelper.StringBuilder(ResourceDefine.XMLPath, fileName);
                        }
                    }
                }
                if (mSerDic.ContainsKey(FilePath))
                {
                    serializer = mSerDic[FilePath];
                    if (serializer != null)
                    {
                        serializer.Reset();
                        return serializer as T;
                    }
                }
                serializer = LoadSerializer(FilePath);
                if (serializer != null)
                {
                    serializer.Reset();
                    Add(FilePath, serializer);
                    return serializer as T;
                }
            }

            LogHelper.LogError(new object[] { FilePath, "Has Exist,But the Value is null " });

            return null;
        }

        //==================================直接用XmlSerializer对象进行取值=======================
        private SerializerExtendsHelper extendsHelper = new SerializerExtendsHelper();

        /// <summary>
        /// Resolves the file name the same way as GetSerializer&lt;T&gt;(), but with no world-type
        /// remapping. filePath is passed through to extendsHelper.SerializeXml and shows up in the
        /// error log. The cache key is the bare FileName, so calls for the same type with different
        /// filePath values share one entry.
        /// </summary>
        public T GetXmlSerializer<T>(string filePath = "") where T : XmlSerializer
        {
            Type type = typeof(T);
            string FileName = string.Empty;
            FieldInfo fieldInfo = type.GetField("FileName");
            if (fieldInfo != null)//有静态属性, 直接用
            {
                FileName = fieldInfo.GetValue("FileName") as string;
            }
            else//无静态属性,创建一个对象
            {
                T serial = Activator.CreateInstance(typeof(T)) as T;
                if (serial != null)
                {
                    Type serialType = serial.GetType();
                    PropertyInfo propertyInfo = serialType.GetProperty("FileName");
                    if (propertyInfo != null)
                    {
                        FileName = propertyInfo.GetValue(serial, null).ToString();
                    }
                    serialType = null;
                    propertyInfo = null;
                    serial = null;
                }
            }

            if (!string.IsNullOrEmpty(FileName))
            {
                XmlSerializer serializer = null;
                if (mStraightXMLDic.ContainsKey(FileName))
                {
                    serializer = mStraightXMLDic[FileName];
                    // A cached entry is reused only while it still holds data; an empty one is
                    // parsed again, and Add then destroys the empty object before storing its
                    // replacement.
                    if (serializer != null && !serializer.DataIsEmpty())
                    {
                        serializer.Reset();
                        return serializer as T;
                    }
                }

                if (extendsHelper != null)
                {
                    serializer = (XmlSerializer)extendsHelper.SerializeXml<T>(FileName, filePath);
                    if (serializer != null)
                    {
                        serializer.Reset();
                        // The static type of serializer is XmlSerializer, so overload resolution
                        // picks the Add that writes to mStraightXMLDic.
                        Add(FileName, serializer);
                        return serializer as T;
                    }
                }
            }

            LogHelper.LogError(new object[] { filePath, "Has Exist,But the Value is null " });
            return null;
        }


        /// <summary>
        /// Delegates entirely to extendsHelper; the result goes to callback and is not stored in
        /// mStraightXMLDic.
        /// </summary>
        public void GetXmlSerializerAsync<T>(OnXmlSerializerLoaded callback, VarStore varStore = null) where T : XmlSerializer
        {
            if (extendsHelper != null)
            {
                extendsHelper.SerializeXmlAsync<T>(callback, varStore);
            }
        }


        /// <summary>
        /// Destroys every non-null cached object in both dictionaries and then clears them; because
        /// the dictionaries are static, this empties the caches for every instance.
        /// </summary>
        public void Destroy()
        {
            if (mSerDic != null)
            {
                foreach (var item in mSerDic)
                {
                    if (item.Value != null)
                    {
                        item.Value.Destroy();
                    }
                }
                mSerDic.Clear();
            }

            if (mStraightXMLDic != null)
            {
                foreach (var item in mStraightXMLDic)
                {
                    if (item.Value != null)
                    {
                        item.Value.Destroy();
                    }
                }
                mStraightXMLDic.Clear();
            }
        }

        public void TimerCheckClear()
        {
            if (Check_Count >= CHECK_TOTAL)
            {
                // One timestamp is taken for the whole sweep, so every entry in both dictionaries
                // is checked against the same time.
                float realtime = Time.realtimeSinceStartup;

                if (mSerDic != null && mSerDic.Count > 0)
                {
                    // Keys are gathered into a list first and removed afterwards, because removing
                    // from a Dictionary while enumerating it throws InvalidOperationException.
                    List<string> es = new List<string>();
                    foreach (var item in mSerDic)
                    {
                        // Entries whose Check returns true for the current real time are destroyed
                        // and removed in the second loop.
                        if (item.Value != null && item.Value.Check(realtime))
                        {
                            es.Add(item.Key);
                        }
                    }

                    foreach (var item in es)
                    {
                        if (mSerDic.ContainsKey(item))
                        {
                            mSerDic[item].Destroy();
                            mSerDic.Remove(item);
                        }
                    }
                }

                if (mStraightXMLDic != null && mStraightXMLDic.Count > 0)
                {
                    List<string> es = new List<string>();
                    foreach (var item in mStraightXMLDic)
                    {
                        if (item.Value != null && item.Value.Check(realtime))
                        {
                            es.Add(item.Key);
                        }
                    }

                    foreach (var item in es)
                    {
                        if (mStraightXMLDic.ContainsKey(item))
                        {
                            mStraightXMLDic[item].Destroy();
                            mStraightXMLDic.Remove(item);
                        }
                    }
                }

                // Set to 0 and then incremented to 1 below, so the next sweep needs another 30
                // calls.
                Check_Count = 0;
            }
            Check_Count++;
        }

        /// <summary>
        /// Keeps one live object per key: replacing an existing entry destroys the old value before
        /// the new one is stored.
        /// </summary>
        private void Add(string key, Serializer value)
        {
            if (mSerDic != null)
            {
                if (!mSerDic.ContainsKey(key))
                {
                    mSerDic.Add(key, value);
                }
                else
                {
                    mSerDic[key].Destroy();
                    mSerDic[key] = value;
                }
            }
        }

        private void Add(string key, XmlSerializer value)
        {
            if (mStraightXMLDic != null)
            {
                if (!mStraightXMLDic.ContainsKey(key))
                {
                    mStraightXMLDic.Add(key, value);
                }
                else
                {
                    mStraightXMLDic[key].Destroy();
                    mStraightXMLDic[key] = value;
                }
            }
        }

        /// <summary>
        /// Each call counts as one tick toward the sweep interval in TimerCheckClear.
        /// </summary>
        public void Update()
        {
            TimerCheckClear();
        }
    }
}
