/*
 * Loads alliance activity task rows into an array, one slot per row in load order, and finds a
 * task by its string ID.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using System;
    using UnityEngine;

    public class AllianceActivityTaskSerializer : XmlSerializer
    {
        [SerializeField]
        private AllianceActivityTaskInfo[] mArrays;
        public const string FileName = "AllianceActivityTask";

        public AllianceActivityTaskSerializer() {
        }

        /// <summary>
        /// The array is sized from iMaxRows only when the first row arrives, so iRow must stay
        /// below that count.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table) {
            if (this.mArrays == null) {
                this.mArrays = new AllianceActivityTaskInfo[iMaxRows];
            }
            this.mArrays[iRow] = new AllianceActivityTaskInfo(table);
        }

        public override void Destroy() {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The loop never stops early, so when several rows share an ID the last one is returned.
        /// Null means nothing has loaded or no row matches.
        /// </summary>
        public AllianceActivityTaskInfo GetAllianceActivityTaskInfo(string ID) {
            AllianceActivityTaskInfo deta = null;
            if (null != this.mArrays) {
                for (int i = 0; i < this.mArrays.Length; i++) {
                    AllianceActivityTaskInfo data = this.mArrays[i];
                    if (data.ID.Equals(ID)) {
                        deta = data;
                    }
                }
            }
            return deta;
        }
    }
}
