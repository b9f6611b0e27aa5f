/*
 * Loads event rows into an array sized by iMaxRows when the first row arrives, and finds a row by
 * integer ID. The file name is produced by API.Role.WorldIndex on each read.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using static Civilization.GameLogic.API;
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAJEventSer : XmlSerializer
    {
        [SerializeField]
        private DAJEventInfo[] mArrays;

        public string FileName
        {
            get
            {
                return API.Role.WorldIndex("AJEvent");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAJEventInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAJEventInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear scan that returns the first row with the ID, or null when nothing has loaded or
        /// nothing matches.
        /// </summary>
        public DAJEventInfo Get(int id)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].ID == id)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so any edits a caller makes show up in
        /// later lookups.
        /// </summary>
        public DAJEventInfo[] GetData()
        {
            return this.mArrays;
        }
    }
}
