/*
 * Turns XML text assets into typed configuration objects that derive from XmlSerializer. The
 * synchronous path works out a file name, loads the asset and parses it with XMLParser.
 * CreateAsset then creates an instance of T and hands each row node to its OnLogicExportXml. The
 * asynchronous path stores the caller's delegate in a VarStore, loads through LoadAssetAsync and
 * builds the object in OnXmlLoadCallBack. On both paths the loaded TextAsset is unloaded after
 * parsing.
 */
using System.Reflection;
using System;
using Civilization.Launch.Delegate;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.XML;
using Civilization.Launch.Helpers;
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class SerializerExtendsHelper
    {
        public void Init()
        {
        }

        public T SerializeXml<T>(string fileName = "", string filePath = "") where T : XmlSerializer
        {
            if (string.IsNullOrEmpty(fileName))
            {
                System.Type type = typeof(T);
                FieldInfo fileNameInfo = type.GetField("FileName");
                // The name comes from a public field called FileName on T. For a static field,
                // FieldInfo.GetValue ignores the object argument, so the string passed in has no
                // effect.
                fileName = fileNameInfo.GetValue("FileName") as string;
                if (string.IsNullOrEmpty(fileName))
                {
                    LogHelper.LogError("Serialize xml Failed!");
                    return null;
                }
            }
            TextAsset asset = null;
            // For names containing NewWorld, the name is cut just after NewWorld and a world-type
            // suffix is tried, counting down from the current WorldType to 2. For example, with
            // WorldType 4, "CfgNewWorldCity" tries "CfgNewWorld4", then "CfgNewWorld3", then
            // "CfgNewWorld2". The first asset that loads wins. With a WorldType below 2 nothing is
            // tried.
            if (fileName.Contains("NewWorld"))
            {
                var fileNameTemp = fileName;
                var nIndex = fileNameTemp.IndexOf("NewWorld");
                fileNameTemp = fileNameTemp.Substring(0, nIndex + "NewWorld".Length);
                for (var i = API.Role.WorldType; i >= 2; i--)
                {
                    var strtemp = API.StringHelper.StringBuilder(fileNameTemp, i.ToString());
                    if (string.IsNullOrEmpty(filePath)) 
                        filePath = ResourceDefine.XMLEX_Path;
                    asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(filePath, strtemp)) as TextAsset;
                    if (asset != null)
                        return SerializeAsset<T>(asset);
                }
            } 
            
            // When no variant was found, or the name has no NewWorld, the plain file name is
            // loaded from ResourceDefine.XMLEX_Path.
            asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.XMLEX_Path, fileName)) as TextAsset;
            if (asset != null)
            {
                // Empty text is only logged; the asset is still parsed and passed on.
                if (string.IsNullOrEmpty(asset.text))
                {
                    LogHelper.LogError(fileName + "的内容为空，可能是编码错误");
                }
                return SerializeAsset<T>(asset);
                
            }
            else
            {
                LogHelper.LogError("Load Xml failed ,  FileName=",fileName);
                return null;
            }
        }

        /// <summary>
        /// A parse exception is caught and logged, which leaves xmlBody null. CreateAsset then logs
        /// and returns null. The asset is unloaded before the object is built, in both the success
        /// and the failure case.
        /// </summary>
        private T SerializeAsset<T>(TextAsset text) where T : XmlSerializer
        {
            if (text != null)
            {
                XMLParser parser = new XMLParser();
                XMLNode xmlBody = null;
                try
                {
                    xmlBody = parser.Parse(text.text);
                }
                catch (Exception e)
                {
                    LogHelper.LogError("SerializerExtendsHelper::OnXmlLoadCallBack --> ", e.ToString());
                }
                Helper.Asset.UnLoadAsset(text);
                return CreateAsset<T>(xmlBody);
            }
            return null;
        }

        public void SerializeXmlAsync<T>(OnXmlSerializerLoaded callback, VarStore varStore = null) where T : XmlSerializer
        {
            System.Type type = typeof(T);
            FieldInfo fileNameInfo = type.GetField("FileName");
            // The file name always comes from T's FileName field. If it is empty, the method
            // returns without loading, and the callback never runs.
            string fileName = fileNameInfo.GetValue("FileName") as string;
            if (string.IsNullOrEmpty(fileName))
            {
                LogHelper.LogError("Serialize xml Failed!");
                return;
            }
            if (varStore == null)
                varStore = VarStore.CreateVarStore();

            // The delegate goes onto the VarStore that travels with the async load, so
            // OnXmlLoadCallBack can get it back later.
            varStore.AddDelegate(callback);

            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.XMLEX_Path, fileName), OnXmlLoadCallBack<T>, varStore);
        }

        private void OnXmlLoadCallBack<T>(UnityEngine.Object oAsset, string strFileName, VarStore varStore) where T : XmlSerializer
        {
            if (oAsset != null)
            {
                // Pops the delegate that SerializeXmlAsync added; the VarStore is then handed on
                // to the callback. If the asset is null or is not a TextAsset, the callback is
                // never invoked.
                OnXmlSerializerLoaded callback = varStore.PopVar().GetDelegate() as OnXmlSerializerLoaded;

                TextAsset text = oAsset as TextAsset;

                if (text != null)
                {
                    XMLParser parser = new XMLParser();
                    XMLNode xmlBody = null;
                    try
                    {
                        xmlBody = parser.Parse(text.text);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError("SerializerExtendsHelper::OnXmlLoadCallBack --> ", e.ToString());
                    }
                    XmlSerializer xmlData = CreateAsset<T>(xmlBody);
                    Helper.Asset.UnLoadAsset(text);
                    // The callback runs only when SafeHelper reports its target as still valid. A
                    // null result from CreateAsset is still delivered.
                    if (callback != null && SafeHelper.IsTargetValid(callback.Target))
                    {
                        callback(strFileName, xmlData, varStore);
                    }
                }
            }
        }

        /// <summary>
        /// Row nodes are looked up at Object&gt;0&gt;Property, then at Object&gt;0&gt;Node, and
        /// finally at top-level Object. Each row is passed with the total count and a zero-based
        /// index, for example (3,0), (3,1), (3,2). The serializer is returned even when no rows are
        /// found.
        /// </summary>
        private T CreateAsset<T>(XMLNode node) where T : XmlSerializer
        {
            if (node != null)
            {
                T serializer = Activator.CreateInstance(typeof(T)) as T;
                if (serializer != null)
                {
                    XMLNodeList nodeList = node.GetNodeList("Object>0>Property");
                    if (nodeList == null)
                        nodeList = node.GetNodeList("Object>0>Node");
                    if (nodeList != null)
                    {
                        int maxcount = nodeList.Count;
                        int index = 0;
                        foreach(XMLNode propertyNode in nodeList)
                        {
                            serializer.OnLogicExportXml(maxcount, index++, propertyNode);
                        }
                    }
                    if (nodeList == null)
                    {
                        nodeList = node.GetNodeList("Object");
                        if (nodeList != null)
                        {
                            int maxcount = nodeList.Count;
                            int index = 0;
                            foreach (XMLNode propertyNode in nodeList)
                            {
                                serializer.OnLogicExportXml(maxcount, index++, propertyNode);
                            }
                        }
                    }
                }
                return serializer;
            }
            else
            {
                LogHelper.LogError("XMLNode Is null  ");
                return null;
            }
        }
    }
}
