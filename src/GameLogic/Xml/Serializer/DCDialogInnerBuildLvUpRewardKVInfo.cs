/*
 * Reads one XML row that ties an inner building type and a function kind to a level band from
 * LvBegin to LvEnd, with an ID and a title, all fixed after construction.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCDialogInnerBuildLvUpRewardKVInfo : DInfoBase
    {
        private int mInnerBuildType;
        public int InnerBuildType { get { return mInnerBuildType; } }
        public int LvBegin { get; private set; }
        public int LvEnd { get; private set; }
        /// <summary>
        /// Reuses the function enum from DCDialogInnerBuildKVInfo, so the same integer-to-member
        /// mapping applies to both tables.
        /// </summary>
        private DCDialogInnerBuildKVInfo.EnumFunType mFunType;
        public DCDialogInnerBuildKVInfo.EnumFunType FunType { get { return mFunType; } }
        private int mID;
        public int ID { get { return mID; } }
        private string mTitle;
        public string Title { get { return mTitle; } }

        public DCDialogInnerBuildLvUpRewardKVInfo(XMLNode table)
        {
			mInnerBuildType = API.StringHelper.IntParse(table.GetValue("@InnerBuildType"), 0);
			// Nothing checks that LvBegin is at most LvEnd, and either bound reads 0 when IntParse
			// falls back to its default.
			LvBegin = API.StringHelper.IntParse(table.GetValue("@LvBegin"), 0);
			LvEnd = API.StringHelper.IntParse(table.GetValue("@LvEnd"), 0);
			mFunType = (DCDialogInnerBuildKVInfo.EnumFunType)API.StringHelper.IntParse(table.GetValue("@FunType"), 0);
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mTitle = table.GetValue("@Title");
        }

    }
}
