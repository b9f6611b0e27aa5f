/*
 * Holds rows loaded through OnLogicExportXml and offers them as a filtered list or by ID. The list
 * hides rows flagged IsNewLandOpen 1 unless the game function switch for the new-land update
 * module is on, and keeps all other rows. The file name is computed by API.Role.WorldIndex on each
 * read rather than being a fixed string.
 */
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class GuildFindTreSerializer : XmlSerializer
    {
        [SerializeField]
        private GuildFindTreInfo[] mArrays;

        public GuildFindTreSerializer() : base(){}
        /// <summary>
        /// Evaluated on every read, so the name follows whatever API.Role.WorldIndex returns at
        /// that moment.
        /// </summary>
        public string FileName { get { return API.Role.WorldIndex("GuildFindTre"); } }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new GuildFindTreInfo[iMaxRows];
            }
            mArrays[iRow] = new GuildFindTreInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 根据Type获取数据
        /// </summary>
        public List<GuildFindTreInfo> GetDataByType()
        {
            // Takes no type argument. Returns a new list of every loaded row, dropping rows with
            // IsNewLandOpen 1 while the new-land switch is off; empty when nothing is loaded.
            List<GuildFindTreInfo> list = new List<GuildFindTreInfo>();

            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    GuildFindTreInfo info = mArrays[i];

                    if (info != null)
                    {
                        if (info.IsNewLandOpen == 1)
                        {
                            // The switch is queried once per flagged row, so the result reflects
                            // its state at call time.
                            if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND))
                            {
                                list.Add(info);
                            }
                        }
                        else
                        {
                            list.Add(info);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 根据ID获取数据
        /// </summary>
        public GuildFindTreInfo GetDataByID(int id)
        {
            // Keeps scanning after a hit, so when IDs repeat, the last matching row is returned
            // rather than the first.
            GuildFindTreInfo val = null;

            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    GuildFindTreInfo info = mArrays[i];

                    if (info != null)
                    {
                        if (info.ID == id)
                        {
                            val = info;
                        }
                    }
                }
            }
            return val;
        }
    }
}
