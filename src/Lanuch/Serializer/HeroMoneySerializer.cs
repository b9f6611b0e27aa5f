/*
 * Holds hire-currency rows and finds them by MoneyID, returning either the whole row or the cost
 * item for one color tier.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 雇佣货币相关参数表
    /// </summary> 
    public class HeroMoneySerializer : Serializer
    {
        public const string FileName = "HeroMoney";

        [SerializeField]
        private HeroMoneyInfo[] mArrays = null;


        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 得到基础货币基础数值
        /// </summary>
        public HeroMoneyInfo GetHeroMoney(int moneyID)
        {
            // Returns the first row with a matching MoneyID, or null.
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].MoneyID == moneyID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 得到货币货币改变数值
        /// </summary>
        public II_ItemInfo GetHeroMoney(int moneyID,int clr)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].MoneyID == moneyID)
                {
                    // Only colors 3 to 6 map to a field. Any other color returns null at the first
                    // row with that MoneyID, without looking at later rows.
                    switch (clr)
                    {
                        case 3:
                            return mArrays[i].ThreeColorMoney;
                        case 4:
                            return mArrays[i].FourColorMoney;
                        case 5:
                            return mArrays[i].FiveColorMoney;
                        case 6:
                            return mArrays[i].SixColorMoney;
                        default:
                            return null;
                    }
                }
            }
            // Null when no row has that MoneyID.
            return null;
        }
    }
}
