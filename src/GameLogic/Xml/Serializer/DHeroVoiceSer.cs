/*
 * Stores the HeroVoice table rows and finds a row by its ID or by one of three voice fields (get,
 * stage-up, evolution). Each lookup is a forward scan with exact string equality. Returns null for
 * no match or no loaded data, and Destroy drops the array so DataIsEmpty reports true again.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DHeroVoiceSer : XmlSerializer
    {
        [SerializeField]
        private DHeroVoiceInfo[] mArrays;
        public string FileName { get { return GetXMLName("HeroVoice"); } }

        /// <summary>
        /// The array is created on the first row with iMaxRows slots and filled in place after
        /// that.
        /// </summary>
        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DHeroVoiceInfo[iMaxRows];

            mArrays[iRow] = new DHeroVoiceInfo(table);
        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DHeroVoiceInfo GetByID(string id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup: given a get-voice string, finds the first row that uses it.
        /// </summary>
        public DHeroVoiceInfo GetByGetVoice(string getvoice)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].GetVoice == getvoice)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Same pattern for the stage-up voice; the string comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public DHeroVoiceInfo GetByUpStageVoice(string upstagevoice)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].UpStageVoice == upstagevoice)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Evolution voice lookup by exact match; the first matching row wins.
        /// </summary>
        public DHeroVoiceInfo GetByEvoVoice(string evovoice)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].EvoVoice == evovoice)
                    return mArrays[i];
            }
            return null;
        }
    }
}
