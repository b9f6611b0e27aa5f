/*
 * Holds the display values for one army row, built either from a moving MarchInfo or from a
 * stationed ArmyPosBase. Names, portraits and withdraw counts are looked up from ArmyInfoService,
 * GeneralInfoService and hero serializers, falling back to the "MainPanel_MarchName" text and the
 * "default" picture key when a service or record is missing. The private armyInfo field is filled
 * as a side effect of those lookups and later replaced by UpdateDataByArmyInfo, and
 * GetArmyInfoState prefers its live status over the nState set at construction.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class RetreatInfoCellData {
        public int nSoldierCount;
        public Vector2 verStartPos;
        public Vector2 verEndPos;
        public ARMY_DYNAMIC_STATUS nState;
        public MarchInfo.Relation relation;

        // 借用的数据
        public string strCityUID = string.Empty;
        public string strArmyUID = string.Empty;

        // 借用一下，不是信息里面的 兵 的来源城
        public string strCurCityUID = string.Empty;

        // 界面上显示的数据
        public string strName = string.Empty;
        public string strPic = string.Empty;

        // 显示玩家信息
        public string playerName = string.Empty;
        public string allianceName = string.Empty;

        /// <summary>
        /// Cached army record; GetArmyName and GetArmyCanWithdraw overwrite it, with null when the
        /// lookup fails.
        /// </summary>
        private ArmyInfo armyInfo = null;
        private General general = null;

        public int nCanWithdraw;
        public RetreatInfoCellData(MarchInfo march) {
            // Only return marches map to RETURN; every other march event type is shown as MARCH.
            if (march.eventType == MarchType.PURPOSE_TYPE_RETURN) {
                nState = ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN;
            } else {
                nState = ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH;
            }
            strName = GetHeroName(march.strGeneralConfigID);
            verStartPos = march.startDataPos;
            verEndPos = march.endDataPos;
            nSoldierCount = (int)march.nSoldierNum;
            strCityUID = march.strCityUID;
            strArmyUID = march.uniqueId;
            strPic = GetHeroPath(march.strGeneralConfigID);
            // Also loads armyInfo as a side effect, so GetArmyInfoState can report the live status
            // of an army the service knows.
            nCanWithdraw = GetArmyCanWithdraw(march.uniqueId);
            relation = march.relation;
            playerName = march.playerName;
            allianceName = march.allianceName;
        }

        /// <summary>
        /// nState is not set here and keeps the enum's default value; GetArmyInfoState still
        /// returns live status when armyInfo was found.
        /// </summary>
        public RetreatInfoCellData(ArmyPosBase army) {
            verEndPos = new Vector2(army.nPosX, army.nPosY);
            // Must run before the checks below, because this call is what fills armyInfo for them.
            strName = GetArmyName(army.strArmyUID);
            if (!string.IsNullOrEmpty(army.strArmyUID)) {
                // strArmyUID, strCityUID and nSoldierCount keep their defaults unless the army was
                // found, and UpdateDataByArmyInfo ignores any info whose strUID does not match
                // strArmyUID.
                if (armyInfo != null) {
                    nSoldierCount = armyInfo.nSoldiers;
                    strCityUID = armyInfo.strCityUID;
                    strArmyUID = armyInfo.strUID;
                }
                nCanWithdraw = GetArmyCanWithdraw(army.strArmyUID);
            }
            strPic = GetHeroPath(armyInfo);
            relation = API.MapRelationTools.GetMarchRelation(army.playerName, army.allianceName);
            playerName = army.playerName;
            allianceName = army.allianceName;
        }

        /// <summary>
        /// 根据部队信息更新部队士兵数量，部队当前状态
        /// </summary>
        public void UpdateDataByArmyInfo(ArmyInfo armyInfo) {
            // Updates only when the info belongs to this row's army; the stored reference then
            // drives GetArmyInfoState.
            if (armyInfo == null || armyInfo.strUID != this.strArmyUID) {
                return;
            }
            this.armyInfo = armyInfo;
            nSoldierCount = armyInfo.nSoldiers;
            nCanWithdraw = armyInfo.nCanWithdraw;
            strCityUID = armyInfo.strCityUID;
        }

        public ARMY_DYNAMIC_STATUS GetArmyInfoState() {
            if (armyInfo != null) {
                return armyInfo.GetMoveStatus();
            }
            return nState;
        }

        // 根据 部队UID获取名字
        private string GetArmyName(string armyUID) {
            if (string.IsNullOrEmpty(armyUID)) {
                return API.Text.GetUIString("MainPanel_MarchName");
            }
            if (!API.DataService.StateRunning<ArmyInfoService>()) {
                return API.Text.GetUIString("MainPanel_MarchName");
            }
            // The name key is "HeroSuit_" plus the general's suit id, so suit 12 gives
            // "HeroSuit_12"; a missing service, army or general falls back to the generic march
            // name.
            armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(armyUID);
            if (armyInfo != null && API.DataService.StateRunning<GeneralInfoService>()) {
                GeneralInfoService s = API.DataService.Get<GeneralInfoService>();
                general = s.GetGeneralByUID(armyInfo.generalUID);
                if (general != null) {
                    return API.Text.GetNameString("HeroSuit_" + general.nCharacterSuitID);
                }
            }
            return API.Text.GetUIString("MainPanel_MarchName");
        }

        private int GetArmyCanWithdraw(string armyUID) {
            if (string.IsNullOrEmpty(armyUID)) {
                return 0;
            }
            if (!API.DataService.StateRunning<ArmyInfoService>()) {
                return 0;
            }
            // Returns the army's nCanWithdraw, or 0 when the id is empty, the service is not
            // running or the army is unknown.
            armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(armyUID);
            if (armyInfo != null) {
                return armyInfo.nCanWithdraw;
            }
            return 0;
        }

        // 根群 相应的Id获得名字
        private string GetHeroName(string generalId) {
            if (string.IsNullOrEmpty(generalId)) {
                return API.Text.GetUIString("MainPanel_MarchName");
            }
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null) {
                // Resolves the name from hero config rather than live general data, since the
                // march supplies only a config id.
                HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(generalId);
                if (heroInfo != null) {
                    return API.Text.GetNameString("HeroSuit_" + heroInfo.CharacterSuitID);
                }
            }
            return API.Text.GetUIString("MainPanel_MarchName");
        }

        // 根据部队获取头像
        private string GetHeroPath(ArmyInfo army) {
            // Each missing step yields the "default" picture key; otherwise the general's strID
            // selects ImgBg from the super item serializer.
            if (army == null || string.IsNullOrEmpty(army.generalUID)) {
                return "default";
            }
            if (DSerMgr.Ins.SuperItemSer == null) {
                return "default";
            }
            if (!API.DataService.StateRunning<GeneralInfoService>()) {
                return "default";
            }
            general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(armyInfo.generalUID);
            if (general == null) {
                return "default";
            }
            DSuperItemInfo heroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(general.strID);
            if (heroInfo != null) {
                return heroInfo.ImgBg;
            }

            return "default";
        }

        // 根据配制信息获取头像
        private string GetHeroPath(string configID) {
            if (string.IsNullOrEmpty(configID)) {
                return "default";
            }
            if (DSerMgr.Ins.SuperItemSer == null) {
                return "default";
            }
            // Skips the general service and queries the super item serializer with the config id
            // directly.
            DSuperItemInfo heroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(configID);
            if (heroInfo != null) {
                return heroInfo.ImgBg;
            }

            return "default";
        }
    }
}
