/*
 * Builds one main alliance-activity entry from an XML row in the constructor and exposes the
 * values through read-only properties. Only Type is parsed to an integer. ID, Group, UIType, the
 * descriptions and both image names stay raw strings. Neither the class nor its fields carry the
 * Unity serialization attributes used by the shop and ancient-country classes.
 */
using Civilization.Lanuch.XML;
using System;
using static Civilization.GameLogic.API;
using UnityEngine;
namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 联盟活动主配置数据结构
    /// </summary>
    public class DAllianceActivityMainInfo : DInfoBase
    {
        private string mID;
        private string mGroup;

        private string mTitleDesc;

        private string mContentDesc;

        private string mUIType;

        private int mType;

        private string mSmallImage;

        private string mBigImage;
        /// <summary>
        /// The attribute values are read once here, and the properties have no setters.
        /// </summary>
        public DAllianceActivityMainInfo(XMLNode table)
        {
            mID = table.GetValue("@ID");
            mGroup = table.GetValue("@Group");
            mTitleDesc = table.GetValue("@TitleDesc");
            mContentDesc = table.GetValue("@ContentDesc");
            mUIType = table.GetValue("@UIType");
            // Type is the only column turned into a number.
            mType = API.StringHelper.IntParse(table.GetValue("@Type"));
            mSmallImage = table.GetValue("@SmallImage");
            mBigImage = table.GetValue("@BigImage");
        }

        public string ID { get { return mID; } }

        public string Group { get { return mGroup; } }

        public string TitleDesc { get { return mTitleDesc; } }

        public string ContentDesc { get { return mContentDesc; } }

        /// <summary>
        /// UIType is stored as text, so callers compare strings rather than numbers.
        /// </summary>
        public string UIType { get { return mUIType; } }

        public int Type { get { return mType; } }

        public string SmallImage { get { return mSmallImage; } }

        public string BigImage { get { return mBigImage; } }
    }
}
