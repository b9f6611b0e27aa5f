/*
 * Reads one join-country record from an XML node: ID, name, background image, a dialogue XML name
 * and a battle-guide value. All of them are kept as strings set once in the constructor and
 * exposed read-only.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DJoinCountryInfo : DInfoBase
    {
        // ID
        private string mID;
        public string ID
        {
            get { return mID; }
        }

        // 名字
        private string mName;
        public string Name
        {
            get { return mName; }
        }

        // 背景图
        private string mBgImage;
        public string BgImage
        {
            get { return mBgImage; }
        }
        //xml文件
        public string DialogueXml { get; private set; }
        public string BattleGuide { get; private set; }

        /// <summary>
        /// Each attribute is stored as returned, with no parsing or default applied.
        /// </summary>
        public DJoinCountryInfo(Lanuch.XML.XMLNode table) : base()
        {
            mID = table.GetValue("@ID");
            mName = table.GetValue("@Name");
            mBgImage = table.GetValue("@BgImage");
            DialogueXml = table.GetValue("@DialogueXml");
            BattleGuide = table.GetValue("@BattleGuide");
        }
    }
}
