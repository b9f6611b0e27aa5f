/*
 * Collects asset load timings and free-form notes in static lists and writes them to an XML file.
 * Init clears both lists and reopens recording. AddInfo(path, time) records timings until
 * EnterCity is set, and LogLoading records the scene load start, end and duration. SaveConfig
 * writes everything to ResLoadDetail.xml in a Log folder beside the data path.
 */
using Civilization.Launch.Tools;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using API = Civilization.GameLogic.API;
/// <summary>
/// ResLoadDetail.cs
/// </summary>
public class ResLoadDetail
{
    public const string ConfigName = "ResLoadDetail.xml";

    public class ResLoadInfo
    {
        public ResLoadInfo(int index, string strPath, float time)
        {
            Index = index;
            AssetPath = strPath;
            Time = time;
        }
        /// <summary>
        /// Position in resList when the entry was added, so indexes run 0, 1, 2 in order after
        /// Init.
        /// </summary>
        public int Index { get; private set; }
        public string AssetPath { get; set; }
        public float Time { get; set; }

        public void Save(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                xmlElement.SetAttribute("ID", Index.ToString());
                xmlElement.SetAttribute("AssetPath", AssetPath);
                xmlElement.SetAttribute("Time", Time.ToString());
            }
        }
    }
    public static List<ResLoadInfo> resList = new List<ResLoadInfo>();

    public static bool EnterCity = false;

    /// <summary>
    /// Load start in Time.time seconds, set by callers. LogLoading subtracts it from the current
    /// Time.time; for example 2.5 and 7.0 give 4.5.
    /// </summary>
    public static float mStartLoading = 0;

    public static List<string> ExInfo = new List<string>();
    public static void LogLoading()
    {

        string ystrInfo = API.StringHelper.StringBuilder("开始加载场景： ", mStartLoading);
        string endInfo = API.StringHelper.StringBuilder("加载场景结束： ", Time.time);
        string useInfo = API.StringHelper.StringBuilder("加载用时： ", Time.time - mStartLoading);


        // The messages go out through LogError and are also kept in ExInfo for SaveConfig.
        UnityEngine.Debug.LogError(ystrInfo);
        UnityEngine.Debug.LogError(endInfo);
        UnityEngine.Debug.LogError(useInfo);

        AddInfo(ystrInfo);
        AddInfo(endInfo);
        AddInfo(useInfo);



    }



    public static void Init()
    {
        resList.Clear();
        ExInfo.Clear();
        EnterCity = false;
    }

    public static void AddInfo(string info)
    {
        ExInfo.Add(info);
    }
    /// <summary>
    /// Once EnterCity is true, further timings are dropped until Init resets it.
    /// </summary>
    public static void AddInfo(string strPath, float time)
    {
        if (EnterCity)
        {
            return;
        }
        ResLoadInfo data = new ResLoadInfo(resList.Count, strPath, time);
        resList.Add(data);

    }


    public static void SaveConfig()
    {
        // Any earlier file is deleted first; the Log folder must already exist for document.Save
        // to succeed.
        string configPath = UnityEngine.Application.dataPath + "/../Log/" + ConfigName;
        if (File.Exists(configPath)) File.Delete(configPath);

        XmlDocument document = new XmlDocument();
        XmlElement rootElement = document.CreateElement("Object");
        document.AppendChild(rootElement);

        if (ExInfo != null)
        {
            if (ExInfo.Count > 0)
            {
                // All notes share one Property element, with an Infos child per note. Each timing
                // then gets its own Property element carrying ID, AssetPath and Time attributes.
                XmlElement propertyElement = document.CreateElement("Property");
                rootElement.AppendChild(propertyElement);
                for (int i = 0; i < ExInfo.Count; i++)
                {
                    XmlElement node = document.CreateElement("Infos");
                    propertyElement.AppendChild(node);
                    node.SetAttribute("Info", ExInfo[i]);
                }

            }
        }

        if (resList != null)
        {
            if (resList.Count > 0)
            {
                foreach (var item in resList)
                {
                    XmlElement propertyElement = document.CreateElement("Property");
                    rootElement.AppendChild(propertyElement);
                    item.Save(propertyElement);
                }
            }
        }


        document.Save(configPath);



    }



    void Update()
    {
    }



}
