/*
 * Reads one XML table that holds two sections: each "Base" node becomes a module row, and each
 * "Item" under the first "BJGiftInfo" node becomes a gift row. Unlike the row-per-call
 * serializers, OnLogicExportXml ignores iMaxRows and iRow and takes every node from the table it
 * is given. Lookups scan the module rows by award ID or everyday ID. GetBJLevelReward hands out
 * the gift rows only when a first module row exists.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DBlueJewelModuleSer : XmlSerializer
    {
        [SerializeField]
        private DBlueJewelModuleInfo[] mBlueJewelArrays;
        /// <summary>
        /// Not marked with SerializeField, so Unity does not store it with the asset; only
        /// OnLogicExportXml fills it.
        /// </summary>
        private BJGiftInfo[] mBJArrays;

        public string FileName
        {
            get
            {
                return GetXMLName ("BlueJewelModule");
            }
        }
        // 重载方法 实例化Rows
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            // The array length comes from the node count: three "Base" nodes give three module
            // rows at indexes 0 to 2.
            XMLNodeList nodeList = table.GetNodeList ("Base");
            if (nodeList != null && nodeList.Count > 0) {
                int index = 0;
                int rows = nodeList.Count;
                // Allocated only while still null, so the size is fixed by the first table read.
                if (mBlueJewelArrays == null) {
                    mBlueJewelArrays = new DBlueJewelModuleInfo[rows];
                }
                foreach (XMLNode node in nodeList) {
                    mBlueJewelArrays [index++] = new DBlueJewelModuleInfo (node);
                }
            }


            XMLNodeList list = table.GetNodeList ("BJGiftInfo");
            if(list != null && list.Count > 0) {
                // Only the first "BJGiftInfo" node is read; items under any later node are
                // ignored.
                XMLNodeList lists = (list [0] as XMLNode).GetNodeList ("Item");
                // A "BJGiftInfo" node with no item list leaves mBJArrays untouched.
                if (lists != null) {
                    int index = 0;
                    int rows = lists.Count;
                    if (mBJArrays == null) {
                        mBJArrays = new BJGiftInfo[rows];
                    }
                    foreach(XMLNode node in lists) {
                        mBJArrays[index++] = new BJGiftInfo(node);
                    }
                }
            }
        }

        public override bool DataIsEmpty()
        {
            return mBlueJewelArrays == null;
        }

        public override void Destroy()
        {
            mBlueJewelArrays = null;
            base.Destroy();
        }

        //根据NewHandAwardId获取对应的DBlueJewelModuleInfo实体
        public DBlueJewelModuleInfo GetByNewHandAwardId (string newhandawardid)
        {
            if (mBlueJewelArrays == null) {
                return null;
            }
            for (int i = 0; i < mBlueJewelArrays.Length; i++)
            {
                // Compares by string equality and returns the first module row whose
                // NewHandAwardId matches.
                if (mBlueJewelArrays[i].NewHandAwardId == newhandawardid)
                    return mBlueJewelArrays[i];
            }
            return null;
        }
        public DBlueJewelModuleInfo GetByNewHandAwardIdForQQ(string newhandawardidforqq)
        {
            if (mBlueJewelArrays == null) {
                return null;
            }
            for (int i = 0; i < mBlueJewelArrays.Length; i++)
            {
                if (mBlueJewelArrays[i].NewHandAwardIdForQQ == newhandawardidforqq)
                    return mBlueJewelArrays[i];
            }
            return null;
        }
        public DBlueJewelModuleInfo GetByEverydayIdForQQ(string everydayidforqq)
        {
            if (mBlueJewelArrays == null) {
                return null;
            }
            for (int i = 0; i < mBlueJewelArrays.Length; i++)
            {
                if (mBlueJewelArrays[i].EverydayIdForQQ == everydayidforqq)
                    return mBlueJewelArrays[i];
            }
            return null;
        }
        public BJGiftInfo[] GetBJLevelReward() {
            // Gift rows are returned only when a module row has been loaded into index 0;
            // otherwise the method returns null even if gift rows exist.
            if (mBlueJewelArrays == null || mBlueJewelArrays.Length < 1 || mBlueJewelArrays[0] == null) {
                return null;
            }
            return mBJArrays;
        }

        public DBlueJewelModuleInfo[] GetData()
        {
            return mBlueJewelArrays;
        }
    }
}
