/*
 * Provides a shared instance, created on first access, with helpers that fetch login reward rows
 * from the DLoginRewardSerializer obtained through API.Serial. Both methods look the serializer up
 * on every call. When it is not found they return null or leave the list untouched. The instance
 * holds no state besides itself.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class WorldConveSer
    {
        private static WorldConveSer _ins = null;
        public static WorldConveSer Ins
        {
            get
            {
                if (null == _ins)
                {
                    _ins = new WorldConveSer();
                }
                return _ins;
            }
        }

        public DLoginRewardInfo GetLoginRewardByID(int loginRewardID)
        {
            DLoginRewardSerializer loginRewardSer = API.Serial.GetXmlSerializer<DLoginRewardSerializer>(
                string.Empty);
            if (null != loginRewardSer)
            {
                DLoginRewardInfo loginReward = loginRewardSer.GetLoginRewardByID(loginRewardID);
                return loginReward;
            }
            return null;
        }

        /// <summary>
        /// Appends to the caller's list instead of replacing it, so existing entries stay. A null
        /// list is created only when the serializer is found; otherwise it stays null.
        /// </summary>
        public void GetLoginRewards(ref List<DLoginRewardInfo> list)
        {
            DLoginRewardSerializer loginRewardSer = API.Serial.GetXmlSerializer<DLoginRewardSerializer>(
                string.Empty);
            if (null != loginRewardSer)
            {
                if (null == list)
                {
                    list = new List<DLoginRewardInfo>();
                }
                // A separate list is filled first and then copied across, so the caller's list
                // only ever gains entries.
                List<DLoginRewardInfo> loginRewardList = new List<DLoginRewardInfo>();
                loginRewardSer.GetLoginRewards(ref loginRewardList);
                if (null != loginRewardList)
                {
                    foreach (var ratio in loginRewardList)
                    {
                        list.Add(ratio);
                    }
                }
            }
        }
    }
}
