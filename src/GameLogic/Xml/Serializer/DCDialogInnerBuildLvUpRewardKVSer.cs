/*
 * Loads the CDialogInnerBuildLvUpRewardKV table into an array, one row per OnLogicExportXml call
 * at index iRow. It finds the reward row for a given building type, function type and building
 * level.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

// 建筑升级表
namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DCDialogInnerBuildLvUpRewardKVSer : XmlSerializer
    {
        [SerializeField]
        private DCDialogInnerBuildLvUpRewardKVInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("CDialogInnerBuildLvUpRewardKV"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DCDialogInnerBuildLvUpRewardKVInfo[iMaxRows]; }
			mArrays[iRow] = new DCDialogInnerBuildLvUpRewardKVInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		/// <summary>
		/// The level range is inclusive at both ends: a row with LvBegin 1 and LvEnd 5 matches
		/// buildLv 1 through 5 but not 6. Empty slots are skipped, and the first matching row in
		/// table order is returned.
		/// </summary>
		public DCDialogInnerBuildLvUpRewardKVInfo GetByInnerBuildType(int innerbuildtype, DCDialogInnerBuildKVInfo.EnumFunType funType, int buildLv)
		{
			if (mArrays == null) { return null; }
			DCDialogInnerBuildLvUpRewardKVInfo mArrayTmp = null; 
			for (int i = 0; i < mArrays.Length; ++i)
			{
				mArrayTmp = mArrays[i];
				if(mArrayTmp == null)
				{
				   continue;
				}
				if (mArrayTmp.InnerBuildType == innerbuildtype && mArrayTmp.FunType == funType && mArrayTmp.LvBegin <= buildLv && mArrayTmp.LvEnd >= buildLv) { return mArrayTmp; }
			}
			return null;
		}
	}
}
