/*
 * Reads one XML row linking an inner building type and a function kind to a dialog ID and a title,
 * all fixed after construction.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCDialogInnerBuildKVInfo : DInfoBase
    {
        private int mInnerBuildType;
        public int InnerBuildType { get { return mInnerBuildType; } }
        /// <summary>
        /// FunType is cast straight from the row's integer, so the member order sets the mapping: 0
        /// is SpeedUp, 1 is Upgrade, and so on up to 6 for Main3. Reordering the members changes
        /// how existing rows are read.
        /// </summary>
        public enum EnumFunType
        {
            SpeedUp,
            Upgrade,
            Construct,
            Detail,
            Main1,
            Main2,
            Main3,
        }
        private EnumFunType mFunType;
        public EnumFunType FunType { get { return mFunType; } }
        private int mDialogID;
        public int DialogID { get { return mDialogID; } }
        private int mID;
        public int ID { get { return mID; } }
        private string mTitle;
        public string Title { get { return mTitle; } }

        public DCDialogInnerBuildKVInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mInnerBuildType = API.StringHelper.IntParse(table.GetValue("@InnerBuildType"), 0);
			mDialogID = API.StringHelper.IntParse(table.GetValue("@DialogID"), 0);
			mTitle = table.GetValue("@Title");
			mFunType = (EnumFunType)API.StringHelper.IntParse(table.GetValue("@FunType"), 0);
        }

    }
}
