/*
 * Reads one equipment effect row keyed by a string ID, holding the special soldier type, wear
 * level and wear point, equipment type, package number and a description key. ListDes turns that
 * key into display lines.
 */
using System;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEquipmentEffectInfo : DInfoBase
    {
        private string mID;
        public string ID { get { return mID; } }
        private int mSpecSoldierType;
        public int SpecSoldierType { get { return mSpecSoldierType; } }
        private int mWearLevel;
        public int WearLevel { get { return mWearLevel; } }
        private int mWearPoint;
        public int WearPoint { get { return mWearPoint; } }
        private int mEquipmentType;
        public int EquipmentType { get { return mEquipmentType; } }
        private int mPackages;
        public int Packages { get { return mPackages; } }
        private string mDes;
        public string Des { get { return mDes; } }

        public DEquipmentEffectInfo(XMLNode table)
        {
			mID = table.GetValue("@ID");
			mSpecSoldierType = API.StringHelper.IntParse(table.GetValue("@SpecSoldierType"), 0);
			mWearLevel = API.StringHelper.IntParse(table.GetValue("@WearLevel"), 0);
			mWearPoint = API.StringHelper.IntParse(table.GetValue("@WearPoint"), 0);
			mEquipmentType = API.StringHelper.IntParse(table.GetValue("@EquipmentType"), 0);
			mPackages = API.StringHelper.IntParse(table.GetValue("@Packages"), 0);
			mDes = table.GetValue("@Des");
        }

        /// <summary>
        /// Each read looks up Des through API.Text.GetUIString and splits the result on newline
        /// characters. Example: "A\nB" gives two lines, A and B, while an empty or null lookup
        /// gives a one-element array holding that same value.
        /// </summary>
        public string[] ListDes
        {
            get
            {
                string des = API.Text.GetUIString(Des);
                if (!string.IsNullOrEmpty(des))
                {
                    string[] splitStr = des.Split('\n');
                    return  splitStr;
                }
                return new string[] { des };
            }
        }

    }
}
