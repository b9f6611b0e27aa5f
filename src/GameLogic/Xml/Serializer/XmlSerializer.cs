/*
 * Serves as the base for the XML-backed config classes. Subclasses receive rows through
 * OnLogicExportXml. The class records the time of its last Reset so that Check can report when 120
 * seconds have passed since then. It also maps raw XML names to world-type or language-reward
 * variants.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class XmlSerializer : ISerializerExtends
    {
        private float m_time = 0;
        /// <summary>
        /// The limit is in seconds of Time.realtimeSinceStartup, the clock that Reset records.
        /// </summary>
        private float DESTROY_TIME = 120f;
        public XmlSerializer()
        {
        }

        public virtual void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

        }

        public virtual void Destroy()
        {
        }

        public bool Check(float currentTime)
        {
            // The comparison is strict. After Reset at 10, Check(130) gives false and Check(131)
            // gives true. Before any Reset, m_time is 0.
            return (currentTime - m_time) > DESTROY_TIME;
        }

        public void Reset()
        {
            m_time = Time.realtimeSinceStartup;
        }

        public virtual bool DataIsEmpty()
        {
            return false;
        }

        /// <summary>
        /// 根据游戏类型得到对应的XML名称
        /// </summary>
        /// <param name="rawName">原始名称</param>
        /// <returns>名称</returns>
        public virtual string GetXMLName(string rawName)
        {
            // The name mapping is delegated to DWorldRelationSer with the current world type. When
            // that serializer is unavailable, the raw name comes back unchanged.
            DWorldRelationSer worldRelationSer = API.Serial.GetXmlSerializer<DWorldRelationSer>(string.Empty);
            if (worldRelationSer != null)
            {
                return worldRelationSer.GetXmlName(rawName, API.Role.WorldType);
            }
            return rawName;
        }

        /// <summary>
        /// 根据游戏类型+国家类型得到对应的XML名称；例如联盟活动的条件时间、条件数量和奖励数量
        /// </summary>
        /// <param name="rawName">原始名称</param>
        /// <returns>名称</returns>
        public virtual string GetLanguageRewardType_XMLName(string rawName)
        {
            // The reward type comes from the language entry for the role's language. If there is
            // no entry or its type is 0, the name is left as it is; otherwise a suffix is
            // appended: "Reward" with type 3 gives "Reward_3".
            int nationRewardType = 0;
            if (DSerMgr.Ins.LanguageSer != null)
            {
                DlanguageInfo item = DSerMgr.Ins.LanguageSer.GetBynationid(API.Role.LanguageType);
                if (item != null)
                {
                    nationRewardType = item.RewardType;
                }
            }
            if (nationRewardType == 0)
            {
                return rawName;
            }

            return API.StringHelper.StringBuilder(rawName, "_", nationRewardType.ToString());
        }
    }
}
