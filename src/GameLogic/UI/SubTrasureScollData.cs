/*
 * Holds the data for one treasure scroll cell. It carries a name key that the cell localizes, a
 * resource path used to load the image, and a count shown beside the name. All three are set once
 * by the constructor.
 */
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class SubTrasureScollData
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string ItemName
        {
            get;
            private set;
        }

        /// <summary>
        /// 图片
        /// </summary>
        public string ItemPath
        {
            get;
            private set;
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            get;
            private set;
        }

        public SubTrasureScollData(string name, string path,int count)
        {
            ItemName = name;
            ItemPath = path;
            Count = count;
        }

    }
}
