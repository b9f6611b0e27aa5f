/*
 * Loads item group rows and finds one by ItemGroupID. The file name comes from
 * API.Role.WorldIndex, so the file read depends on that call's result.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 物品组数据解析
    /// </summary>
    public class DItemGroupSerializer : XmlSerializer
    {
        [SerializeField]
        private DItemGroupInfo[] mArrays;

        public string FileName
        {
            get { return API.Role.WorldIndex("ItemGroupConf"); }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DItemGroupInfo[iMaxRows];

            mArrays[iRow] = new DItemGroupInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Skips null slots, so an array with some row indices never filled is still searched. The
        /// first matching group wins.
        /// </summary>
        public DItemGroupInfo GetByItemGroupID(int itemGroupID)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].ItemGroupID == itemGroupID)
                {
                    return mArrays[i];
                }
            }

            return null;
        }
    }
}
