/*
 * Loads the EquipmentEffect table into an array, one row per OnLogicExportXml call, and while
 * loading records the lowest WearLevel seen in minWearLv. Lookups by ID or by any other column
 * scan the rows in table order and return the first match, or null before loading or after
 * Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DEquipmentEffectSer : XmlSerializer
    {
        [SerializeField]
        private DEquipmentEffectInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("EquipmentEffect"); }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DEquipmentEffectInfo[iMaxRows]; }
			mArrays[iRow] = new DEquipmentEffectInfo(table);
            // Each arriving row is compared in turn: rows with WearLevel 12, 5 and 30 leave the
            // value at 5.
            if(mArrays[iRow].WearLevel<minWearLv)//找到小于最小等级的
            {
                minWearLv = mArrays[iRow].WearLevel;
            }
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		/// <summary>
		/// ID is a string in this table, compared with string equality.
		/// </summary>
		public DEquipmentEffectInfo GetByID(System.String id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}

		public DEquipmentEffectInfo GetBySpecSoldierType(System.Int32 specsoldiertype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].SpecSoldierType == specsoldiertype) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Several rows may share a wear level; only the first in table order is returned.
		/// </summary>
		public DEquipmentEffectInfo GetByWearLevel(System.Int32 wearlevel)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].WearLevel == wearlevel) { return mArrays[i]; }
			}
			return null;
		}

		public DEquipmentEffectInfo GetByWearPoint(System.Int32 wearpoint)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].WearPoint == wearpoint) { return mArrays[i]; }
			}
			return null;
		}

		public DEquipmentEffectInfo GetByEquipmentType(System.Int32 equipmenttype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].EquipmentType == equipmenttype) { return mArrays[i]; }
			}
			return null;
		}

		public DEquipmentEffectInfo GetByPackages(System.Int32 packages)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Packages == packages) { return mArrays[i]; }
			}
			return null;
		}

        /// <summary>
        /// Lowest WearLevel recorded while rows load; it keeps its starting value of 100 when no
        /// row has a lower level.
        /// </summary>
        public int minWearLv = 100;
		public DEquipmentEffectInfo GetByDes(System.String des)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Des == des) { return mArrays[i]; }
			}
			return null;
		}
	}
}
