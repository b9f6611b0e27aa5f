/*
 * Loads the war warning effect table into an array and finds rows by EffectID. OnLogicExportXml
 * sizes the array on its first call and stores each row at iRow. GetEffect returns the first match
 * in table order or null, and GetData hands out the array itself.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class WarWarnEffectSer : XmlSerializer
    {

        public const string FileName = "WarWarnEffect";
        [SerializeField]
        private WarWarnEffect[] mArrays;


        public WarWarnEffectSer()
            : base()
        {

        }


        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new WarWarnEffect[iMaxRows];
            }
            mArrays[iRow] = new WarWarnEffect(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public WarWarnEffect GetEffect(int effectID)
        {
            if (null == mArrays)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].EffectID == effectID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored array rather than a copy, so slot changes by a caller affect
        /// GetEffect. It is null before loading and after Destroy.
        /// </summary>
        public WarWarnEffect[] GetData()
        {
            return mArrays;
        }
    }
}
