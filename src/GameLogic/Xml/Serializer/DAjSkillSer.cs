/*
 * Splits its table into one configuration row and a skill array. Row 0 feeds the config object
 * that supplies maximum levels. Later rows fill the array used for lookups by ID and job.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.GameLogic.Define;
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAJSkillSer : XmlSerializer
    {
        [SerializeField]
        private DAJSkillInfo[] mArrays;
        [SerializeField]
        private DAJSkillConfInfo mconfigInfo;
        public const string FileName = "AJSkill";

        public DAJSkillSer() {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table) {
            if (this.mArrays == null) {
                // Has one slot fewer than the row count because row 0 is not stored here. With 5
                // rows the array has 4 slots, and row 3 lands at index 2.
                this.mArrays = new DAJSkillInfo[iMaxRows - 1];
            }
            if (iRow == 0) {
                this.mconfigInfo = new DAJSkillConfInfo(table);
            }
            else {
                this.mArrays[iRow - 1] = new DAJSkillInfo(table);
            }
        }

        public override void Destroy() {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Both the string ID and the assist job must match, and the first such row wins.
        /// </summary>
        public DAJSkillInfo Get(string id, HeroAssistDef.AssistJobType job) {
            if (this.mArrays == null) {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++) {
                if ((this.mArrays[i].ID == id) && (this.mArrays[i].AssistJob == job)) {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        public DAJSkillInfo[] GetData() {
            return this.mArrays;
        }

        /// <summary>
        /// Falls back to 1 when the config row never loaded.
        /// </summary>
        public int GetMaxLevel(HeroAssistDef.AssistJobType jobType) {
            if (this.mconfigInfo == null) {
                return 1;
            }
            return this.mconfigInfo.MaxLevel(jobType);
        }
    }
}
