/*
 * Keeps the PropAffect rows and finds the first one matching both an effect type and an affect
 * value. It returns null when no row matches or when no rows are held, including after Destroy.
 */
using Civilization.GameLogic.Define;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropAffectSerializer : Serializer
    {
        public const string FileName = "PropAffect";

        /// <summary>
        /// Code here only ever sets this private array to null. With [SerializeField], Unity's
        /// serializer stores and restores its contents.
        /// </summary>
        [SerializeField]
        private PropAffectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// The row of the effect type whose AffectValue is the value (a stage, for break-limit).
        /// </summary>
        public PropAffectInfo GetPropAffectTypeType(DungeonEffectType type, int value)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The enum is cast to int to compare with the stored Type. The first row matching
                // both keys wins, so a later duplicate is never returned.
                if (mArrays[i] != null && mArrays[i].Type == (int)type && mArrays[i].AffectValue == value)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
