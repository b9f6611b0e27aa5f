/*
 * Keeps one hero's voice entries, an ID and three voice strings, exactly as they appear in the XML
 * row; the class only stores and returns them.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 武将语音
    /// </summary>
    public class DHeroVoiceInfo : DInfoBase
    {
        private string mID;
        private string mGetVoice;
        private string mUpStageVoice;
        private string mEvoVoice;
        public DHeroVoiceInfo(XMLNode table)
        {
            // No attribute is parsed or checked, so each field holds whatever GetValue returns for
            // its column, including for a missing voice column.
            this.mID = table.GetValue("@ID");
            this.mGetVoice = table.GetValue("@GetVoice");
            this.mUpStageVoice = table.GetValue("@UpStageVoice");
            this.mEvoVoice = table.GetValue("@EvoVoice");
        }
        public string ID
        {
            get
            {
                return this.mID;
            }
        }
        public string GetVoice
        {
            get
            {
                return this.mGetVoice;
            }
        }
        public string UpStageVoice
        {
            get
            {
                return this.mUpStageVoice;
            }
        }
        public string EvoVoice
        {
            get
            {
                return this.mEvoVoice;
            }
        }
    }
}
