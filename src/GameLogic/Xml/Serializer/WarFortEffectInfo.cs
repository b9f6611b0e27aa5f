/*
 * Holds one row of this table and keeps only an integer EffectID read from the XMLNode, passing 0
 * as the IntParse default. WarFortEffectSer looks these rows up by that EffectID.
 */
using System;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using UnityEngine;
using static Civilization.GameLogic.API;


namespace Civilization.GameLogic.Xml.Serializer
{
        /// <summary>
        /// 阵营战 要塞
        /// </summary>
        [Serializable]
        public class WarFortEffectInfo : DInfoBase
        {
            
            public WarFortEffectInfo(XMLNode table)
            {
                mEffectID = API.StringHelper.IntParse(table.GetValue("@EffectID"), 0);
            }

            [SerializeField]
            private int mEffectID = 0;
            public int EffectID
            {
                get
                {
                    return mEffectID;
                }
            }
            
        }
    
}
