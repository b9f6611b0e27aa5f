/*
 * Loads the hero welfare table into an array, one HeroWelfareInfo per row, and hands the rows back
 * as a new list. OnLogicExportXml sizes the array from iMaxRows on its first call and fills index
 * iRow; Destroy drops the array.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class HeroWelfareSerializer : XmlSerializer
    {

        public const string FileName = "HeroWelfare";
        [SerializeField]
        private HeroWelfareInfo[] mArrays;
        public HeroWelfareSerializer() : base()
        {
        }


        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new HeroWelfareInfo[iMaxRows];
            }
            mArrays[iRow] = new HeroWelfareInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Copies every slot in table order into a new list, null slots included. Callers can
        /// change the list without touching mArrays. Before loading and after Destroy the list is
        /// empty.
        /// </summary>
        public List<HeroWelfareInfo> GetHeroWelfareInfo()
        {
            List<HeroWelfareInfo> info = new List<HeroWelfareInfo>();
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    info.Add(mArrays[i]);
                }
            }
            return info;
        }


    }
}
