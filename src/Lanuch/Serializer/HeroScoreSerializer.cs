/*
 * Holds quality scoring rows and finds them by ID, or by ID plus Redun, or reads one field from a
 * row with that ID: Des, or a coefficient for a color. Each method scans the array linearly and
 * returns null or 0 when the array is null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 品质评分系数 的序列化实体类
    /// </summary>
    public class HeroScoreSerializer : Serializer
    {
        public const string FileName = "HeroScore";

        [SerializeField]
        private HeroScoreInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 获得品质评分信息
        /// </summary>
        public HeroScoreInfo GetInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }


         
        /// <summary>
        /// 获得品质评分信息
        /// </summary>
        public HeroScoreInfo GetInfo(int id, string redun)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Redun is compared with string equality, so a null Redun matches only a row whose
                // Redun is also null.
                if (mArrays[i].ID == id&& mArrays[i].Redun== redun)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 获得品质评分信息
        /// </summary>
        public string GetDesc(int id )
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id )
                {
                    return mArrays[i].Des;
                }
            }
            // A missing ID gives an empty string here, while a null array gives null.
            return string.Empty;
        }
        
        /// <summary>
        /// 获得品质评分信息
        /// </summary>
        public float GetScore(int id,int color)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {

                    // Coefficient entries are matched by ItemName against the color, and the first
                    // match's ItemVaule is returned; e.g. color 4 finds the entry whose ItemName
                    // is 4.
                    for (int j = 0; j < mArrays[i].Coefficient.Count; j++)
                    {
                        if (mArrays[i].Coefficient[j].ItemName == color)
                        {
                            return mArrays[i].Coefficient[j].ItemVaule;
                        }
                    }
                }
            }
            // Gives 0 when no row with that ID has an entry for the color; later rows with the
            // same ID are searched before this point is reached.
            return 0;
        }
    }
}
