/*
 * Holds guide-state rows and serves them either by GuildState value through a linear scan or by
 * array position, with Count giving the number of rows.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 向導状态配置的序列化实体类
    /// </summary>
    public class GuildStateConfSerializer : Serializer
    {
        public const string FileName = "GuildStateConf";

        [SerializeField]
        private GuildStateConfInfo[] mArrays;

        public int Count
        {
            get
            {
                // Count reads 0 when the array is null, as after Destroy.
                if (mArrays != null)
                {
                    return mArrays.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// 根据向导状态获得向导状态数据
        /// </summary>
        public GuildStateConfInfo GetGuildStateConfInfoByState(int State)
        {
            // Returns the first row with a matching GuildState, or null.
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GuildState == State)
                {
                    return mArrays[i];
                }
            }

            return null;
        }

        public GuildStateConfInfo GetDetailInfo(int index)
        {
            // Valid indices run from 0 to Length - 1; with 5 rows, index 5 or -1 returns null.
            if(index<0|| index> mArrays.Length - 1)
            {
                return  null;
            }
            return  mArrays[index];
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
