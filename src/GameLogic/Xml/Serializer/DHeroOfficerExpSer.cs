/*
 * Reads the officer experience table, where each row carries four nested lists (MaxExpInfo,
 * OpenCond, LearnCond, PLevelToOLevel) that are handed to the row object after it is built.
 * Lookups use only the first row, so the table acts as a single configuration record.
 * GetAssistCond, GetNeedCityLevel and GetFirstChat forward to that row and fall back to null, 100
 * and an empty string when nothing is loaded.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DHeroOfficerExpSer : XmlSerializer
    {
        [SerializeField]
        private DHeroOfficerExpInfo[] mArrays;
        public const string FileName = "OfficerExp";

        /// <summary>
        /// The row object must exist before its nested lists are parsed, since each list item is
        /// passed into mArrays[iRow].
        /// </summary>
        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DHeroOfficerExpInfo[iMaxRows];

            mArrays[iRow] = new DHeroOfficerExpInfo(table);
            #region 嵌套MaxExpInfo解析

            // Selects the UnitME children under the first MaxExpInfo node. Each child is passed
            // with the list size and a running index, so three children produce the calls (3,0),
            // (3,1) and (3,2). A missing list skips this step.
            XMLNodeList UnitMELists = table.GetNodeList("MaxExpInfo>0>UnitME");  
            if (UnitMELists != null)                                                           
            {
                int iListSize = UnitMELists.Count;
                int iListIndex = 0;                                                         
                foreach (XMLNode UnitME in UnitMELists)                               
                {
                    mArrays[iRow].OnEditorExportMaxExpInfo(iListSize,iListIndex++, UnitME);
                }
            }
                                                  
            #endregion

            #region 嵌套OpenCond解析

            // OpenCond items go to the assist job condition handler, using the same size-and-index
            // pattern.
            XMLNodeList UnitOCLists = table.GetNodeList("OpenCond>0>UnitOC");  
            if (UnitOCLists != null)                                                           
            {
                int iListSize = UnitOCLists.Count;
                int iListIndex = 0;                                                         
                foreach (XMLNode UnitOC in UnitOCLists)                               
                {
                    mArrays[iRow].OnEditorExportAssistJobCondition(iListSize,iListIndex++, UnitOC);
                }
            }
                                                  
            #endregion

            #region 嵌套LearnCond解析

            // LearnCond SelJob items go to the assist policy condition handler.
            XMLNodeList SelJobLists = table.GetNodeList("LearnCond>0>SelJob");  
            if (SelJobLists != null)                                                           
            {
                int iListSize = SelJobLists.Count;
                int iListIndex = 0;                                                         
                foreach (XMLNode SelJob in SelJobLists)                               
                {
                    mArrays[iRow].OnEditorExportAssistPolicyCondition(iListSize,iListIndex++, SelJob);
                }
            }
                                                  
            #endregion

            #region 嵌套PLevelToOLevel解析

            // PLevelToOLevel items are parsed last, with the same indexing.
            XMLNodeList UnitPOLists = table.GetNodeList("PLevelToOLevel>0>UnitPO");  
            if (UnitPOLists != null)                                                           
            {
                int iListSize = UnitPOLists.Count;
                int iListIndex = 0;                                                         
                foreach (XMLNode UnitPO in UnitPOLists)                               
                {
                    mArrays[iRow].OnEditorExporAssistPLevelToOLevel(iListSize,iListIndex++, UnitPO);
                }
            }
                                                  
            #endregion

        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        /// <summary>
        /// Returns row 0 only. Gives null when nothing is loaded or the table had no rows.
        /// </summary>
        public DHeroOfficerExpInfo GetData()
        {
            if (mArrays == null || mArrays.Length == 0)
                return null;

            return mArrays[0];
        }

        public DHeroOfficerExpInfo.AssistPolicyCondition GetAssistCond(int assistJob)
        {
            DHeroOfficerExpInfo info = GetData();
            if( info != null )
                return info.GetAssistCond(assistJob);
            return null;
        }
        /// <summary>
        /// Falls back to 100 when no data is loaded; otherwise the row decides.
        /// </summary>
        public int GetNeedCityLevel(int officerId)
        {
            DHeroOfficerExpInfo info = GetData();
            if (info != null)
                return info.GetNeedCityLevel(officerId);
            return 100;
        }
        /// <summary>
        /// Returns an empty string, not null, when no data is loaded.
        /// </summary>
        public string GetFirstChat(int job, int officerId)
        {
            DHeroOfficerExpInfo info = GetData();
            if (info != null)
                return info.GetFirstChat(job, officerId);
            return string.Empty;
        }

        override public void Destroy()
        {
            mArrays = null;
        }
    }
}
