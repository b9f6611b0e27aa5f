/*
 * Holds guide rows and finds one by ID with a linear scan; Destroy drops the array.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 向導配置的序列化实体类
    /// </summary>
    public class GuideSerializer : Serializer
    {
        public const string FileName = "Guide";

        [SerializeField]
        private GuideInfo[] mArrays;


        /// <summary>
        /// 根据向导ID获取向导
        /// </summary>
        public GuideInfo GetGuideInfoById(int Id)
        {
            // Returns the first row whose ID matches, or null if none does; the loop needs mArrays
            // and each row to be non-null.
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID.Equals(Id))
                {
                    return mArrays[i];
                }
            }

            return null;
        }




        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
