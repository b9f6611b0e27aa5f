/*
 * Renders one row of the alliance battle list. Each row shows the attacking and defending sides
 * with their alliance, role, origin name, coordinates and either a head portrait or a building
 * icon, plus a slider and a countdown to arrival. Init caches the child widgets once. SetData then
 * fills them from an AliBattleData, replacing the side-specific fields with a question-mark string
 * when RuinsBattleDataService reports either position as invisible. SetData also starts a
 * repeating timer under a per-row TimerName that drives OnTimer until arrival, at which point
 * OnTimer raises a UI event and stops itself. Destroy and ClearData stop that timer, and the two
 * position buttons move the world map to the stored coordinates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.UI
{
    public class AllianceBattleCell : ScrollCellBase
    {
        /// <summary>
        /// The left and right widgets are not tied to a camp; TurnSide decides which one shows the
        /// attack label and which shows the defense label for the current row.
        /// </summary>
        private CImage mLeftImage = null;
        private CImage mRightImage = null;
        private CText mLeftText = null;
        private CText mRightText = null;
        private CText mLeftPText = null;
        private CText mRightPText = null;

        /// <summary>
        /// The Attack* widgets always receive the attacker fields of AliBattleData, whichever side
        /// TurnSide puts on the left.
        /// </summary>
        private CText mAttackNameText = null;
        private CText mAttackAlliText = null;
        private CText mAttackStateText = null;
        private CText mAttackStartNameText = null;
        private CText mAttackStartPosText = null;
        private CText mAttackStartCityNameText = null;
        private CImage mAttackHead = null;
        private CRawImage mAttackIcon = null;
        private CPhotoImage mAttackMaskHead = null;


        private CText mDefenseNameText = null;
        private CText mDefenseAlliText = null;
        private CText mDefenseStateText = null;
        private CText mDefenseStartNameText = null;
        private CText mDefenseStartPosText = null;
        private CText mDefenseStartCityNameText = null;
        private CImage mDefenseHead = null;
        private CRawImage mDefenseIcon = null;
        private CPhotoImage mDefenseMaskHead = null;

        private CButton mStartPosButton = null;
        private CButton mEndPosButton = null;

        private Slider mTimeSlider = null;
        private CText mTimeText = null;

        /// <summary>
        /// Holds the data from the last valid SetData call; the two position buttons read their
        /// coordinates from it.
        /// </summary>
        private AliBattleData mCellInfo;
        /// <summary>
        /// Timer key shared by SetData, OnTimer, Destroy and ClearData. It starts as a fixed
        /// default and is rebuilt on every valid SetData call, so later destroy calls target the
        /// timer of the current row data.
        /// </summary>
        private string TimerName = "AllianceBattleOnTimer";

        /// <summary>
        /// Counter shared by all cells; each new instance takes the next value as mTimerId (the
        /// third cell created gets 3), which keeps timer names distinct between cells.
        /// </summary>
        private static int sNextTimerId = 0;
        private readonly int mTimerId = ++sNextTimerId;

        public AllianceBattleCell()
        { }

        public override void Init()
        {
            // Paths are relative to the cell root. Init must run before SetData, because every
            // later method uses these cached references.
            mLeftImage = this.GetChild<CImage>("Attack/Image");
            mRightImage = this.GetChild<CImage>("Defense/Image");
            mLeftText = this.GetChild<CText>("Attack/type");
            mRightText = this.GetChild<CText>("Defense/type");
            // These two labels sit under the start and end position buttons, and TurnSide sets
            // their text per camp.
            mLeftPText = this.GetChild<CText>("Battle/StartPosition/txtStartDes");
            mRightPText = this.GetChild<CText>("Battle/EndPosition/txtEndDes");

            mAttackNameText = this.GetChild<CText>("Attack/Name/txtName");
            mAttackAlliText = this.GetChild<CText>("Attack/txtAlliance");
            mAttackStateText = this.GetChild<CText>("Attack/txtState");
            mAttackStartCityNameText = this.GetChild<CText>("Battle/StartPosition/txtStartCityName");
            mAttackStartNameText = this.GetChild<CText>("Battle/StartPosition/txtStartPos");
            mAttackStartPosText = this.GetChild<CText>("Battle/StartPosition/sword/txtPos");
            // The head image sits two levels below Attack/Head, so SetData toggles
            // transform.parent.parent to show or hide the whole head block. The icon's parent is
            // the AttackByAlliance node, which is toggled as a unit.
            mAttackHead = this.GetChild<CImage>("Attack/Head/HeadMask/Head");
            mAttackMaskHead = this.GetChild<CPhotoImage>("Attack/Head/HeadMask/MaskHead");
            mAttackIcon = this.GetChild<CRawImage>("AttackByAlliance/BuildImg");

            mDefenseNameText = this.GetChild<CText>("Defense/Name/txtName");
            mDefenseAlliText = this.GetChild<CText>("Defense/txtAlliance");
            mDefenseStateText = this.GetChild<CText>("Defense/txtState");
            mDefenseStartCityNameText = this.GetChild<CText>("Battle/EndPosition/txtEndCityName");
            mDefenseStartNameText = this.GetChild<CText>("Battle/EndPosition/txtEndPos");
            mDefenseStartPosText = this.GetChild<CText>("Battle/EndPosition/sword/txtPos");
            mDefenseHead = this.GetChild<CImage>("Defense/Head/HeadMask/Head");
            mDefenseMaskHead = this.GetChild<CPhotoImage>("Defense/Head/HeadMask/MaskHead");
            mDefenseIcon = this.GetChild<CRawImage>("DefenseByAlliance/BuildImg");

            // The start position button always jumps to the attacker's origin and the end position
            // button to the defender's origin.
            mStartPosButton = this.GetChild<CButton>("Battle/StartPosition");
            mStartPosButton.onClick.AddListener(OnClickStartPos);
            mEndPosButton = this.GetChild<CButton>("Battle/EndPosition");
            mEndPosButton.onClick.AddListener(OnClickEndPos);
            mTimeSlider = this.GetChild<Slider>("Battle/TimeSlide");
            mTimeText = this.GetChild<CText>("Battle/TimeSlide/value");
        }

        public override void Destroy()
        {
            // Stops the row countdown before the base teardown, so OnTimer does not keep firing
            // for a destroyed cell.
            Helper.Timer.DestroyTimer(TimerName);
            base.Destroy();
        }

        public override void ClearData()
        {
            // Stops the countdown when the cell data is cleared, so a recycled cell does not keep
            // updating with the old arrival time.
            Helper.Timer.DestroyTimer(TimerName);
            base.ClearData();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            string iconAttack = string.Empty;
            string iconDefense = string.Empty;
            // Any value that is not an AliBattleData, including null, returns after the base call
            // and leaves all widgets and the timer as they were.
            AliBattleData cellData = value as AliBattleData;
            if (cellData == null)
            {
                return;
            }

            // If either side's origin is invisible, both sides are masked, not only the hidden
            // one.
            bool isQuesMark = false;
            string questionMask = API.Text.GetUIString("UI_QuestionMask");
            RuinsBattleDataService rdbs = API.DataService.Get<RuinsBattleDataService>();
            if (null != rdbs)
            {
                isQuesMark = rdbs.InvisiblePosInfo(cellData.attackStartPos.x, cellData.attackStartPos.y)
                             || rdbs.InvisiblePosInfo(cellData.defenseStartPos.x, cellData.defenseStartPos.y);
            }

            TurnSide(cellData.attackSide);
            mCellInfo = cellData;

            // Built from both positions, both names and this cell's own id, so each row gets its
            // own timer name even when two rows hold identical values.
            TimerName = API.StringHelper.StringBuilder("OnTimer", mTimerId.ToString(),
                cellData.defenseStartPos.ToString(),
                cellData.attackStartPos.ToString(),
                cellData.attackName,
                cellData.defenseName);


            // In a masked row GetName is skipped, so iconAttack stays empty and the icon check
            // below falls through to showing the head block.
            mAttackAlliText.text = isQuesMark ? questionMask : cellData.attackAlli;
            mAttackStateText.text = isQuesMark ? questionMask : cellData.attackJobPosition;
            string startPosName = isQuesMark ? questionMask : GetName(cellData.attackCityType, cellData.attackStartName, ref iconAttack);
            string attackStartCityName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(cellData.attackStartPos.x, cellData.attackStartPos.y));
            mAttackStartNameText.text = startPosName;
            mAttackStartCityNameText.text = attackStartCityName;
            // Coordinates are shown as "x,y"; a start of (120, 45) reads "120,45".
            mAttackStartPosText.text = isQuesMark ? questionMask : API.StringHelper.StringBuilder(cellData.attackStartPos.x, ",", cellData.attackStartPos.y);
            // Without a player name, the attacker label falls back to the origin name just
            // written, such as a processed building name.
            if (string.IsNullOrEmpty(cellData.attackName))
            {
                mAttackNameText.text = isQuesMark ? questionMask : mAttackStartNameText.text;
            }
            else
            {
                mAttackNameText.text = isQuesMark ? questionMask : cellData.attackName;
            }

            // A building icon replaces the head only when GetName produced an icon and the side
            // either has a negative head id or starts from a port or bridge. Ports and bridges
            // always get an icon from GetName.
            if (iconAttack != string.Empty &&
                (cellData.attackHeadID < 0 || cellData.attackCityType == CityType.CONF_CITY_TYPE_PORT ||
                 cellData.attackCityType == CityType.CONF_CITY_TYPE_BRIDGE))
            {
                if (mAttackHead != null && mAttackIcon != null && !isQuesMark)
                {
                    mAttackHead.transform.parent.parent.gameObject.SetActive(false);
                    mAttackIcon.transform.parent.gameObject.SetActive(true);
                    string atlasPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", iconAttack);
                    UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(atlasPath);
                    if (atlas != null)
                    {
                        mAttackIcon.texture = atlas.texture;
                        // Scales the icon to a width of 200 while keeping the texture's aspect: a
                        // 400x300 texture gives a factor of 2 and a size of 200x150.
                        float width = (float)atlas.texture.width/200;
                        mAttackIcon.rectTransform.sizeDelta = new Vector2(atlas.texture.width / width, atlas.texture.height / width);
                    }
                    else
                    {
                        // If no atlas loads from that path, the icon is loaded under the same name
                        // from the alliance build resource path instead.
                        API.UITools.SetRawImage(mAttackIcon, ResourceDefine.AllianceBuildPath, iconAttack);
                    }
                }
            }
            else
            {
                if (mAttackHead != null && mAttackIcon != null)
                {
                    mAttackHead.transform.parent.parent.gameObject.SetActive(true);
                    mAttackIcon.transform.parent.gameObject.SetActive(false);
                }
            }

            // Applies the same rules as the attacker block above to the defense fields and
            // widgets.
            mDefenseAlliText.text = isQuesMark ? questionMask : cellData.defenseAlli;
            mDefenseStateText.text = isQuesMark ? questionMask : cellData.defenseJobPosition;
            string defenseName = isQuesMark ? questionMask : GetName(cellData.defenseCityType, cellData.defenseStartName, ref iconDefense);
            string defenseStartCityName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(cellData.defenseStartPos.x, cellData.defenseStartPos.y));
            mDefenseStartNameText.text = defenseName;
            mDefenseStartCityNameText.text = defenseStartCityName;
            mDefenseStartPosText.text = isQuesMark ? questionMask : API.StringHelper.StringBuilder(cellData.defenseStartPos.x, ",", cellData.defenseStartPos.y);
            if (string.IsNullOrEmpty(cellData.defenseName))
            {
                mDefenseNameText.text = isQuesMark ? questionMask : mDefenseStartNameText.text;
            }
            else
            {
                mDefenseNameText.text = isQuesMark ? questionMask : cellData.defenseName;
            }

            if (iconDefense != string.Empty &&
                (cellData.defenseHeadID < 0 || cellData.defenseCityType == CityType.CONF_CITY_TYPE_PORT ||
                 cellData.defenseCityType == CityType.CONF_CITY_TYPE_BRIDGE))
            {
                if (mDefenseIcon != null && mDefenseHead != null && !isQuesMark)
                {
                    mDefenseHead.transform.parent.parent.gameObject.SetActive(false);
                    mDefenseIcon.transform.parent.gameObject.SetActive(true);
                    string atlasPath = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", iconDefense);
                    UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(atlasPath);
                    if (atlas != null)
                    {
                        mDefenseIcon.texture = atlas.texture;
                        float width = (float)atlas.texture.width / 200;
                        mDefenseIcon.rectTransform.sizeDelta = new Vector2(atlas.texture.width / width, atlas.texture.height / width);
                    }
                    else
                    {
                        API.UITools.SetRawImage(mDefenseIcon, ResourceDefine.AllianceBuildPath, iconDefense);
                    }
                }
            }
            else
            {
                if (mDefenseIcon != null && mDefenseHead != null)
                {
                    mDefenseHead.transform.parent.parent.gameObject.SetActive(true);
                    mDefenseIcon.transform.parent.gameObject.SetActive(false);
                }
            }

            // The serializer only acts as a gate: head visibility and portraits are updated only
            // when it is available, and otherwise stay as they were.
            RoleHeadInfoSerializer roleHeadInfoSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (roleHeadInfoSerializer != null)
            {
                // A masked row shows the mask image with the "unlock" texture on both sides and
                // hides the real heads. An unmasked row does the reverse and loads portraits by
                // head id.
                mAttackMaskHead.gameObject.SetActive(isQuesMark);
                mDefenseMaskHead.gameObject.SetActive(isQuesMark);
                mAttackHead.gameObject.SetActive(!isQuesMark);
                mDefenseHead.gameObject.SetActive(!isQuesMark);

                if (!isQuesMark)
                {
                    API.UITools.SetPortrait(mAttackHead, cellData.attackHeadID);
                    API.UITools.SetPortrait(mDefenseHead, cellData.defenseHeadID);
                }
                else
                {
                    mAttackMaskHead.SetTexture("unlock");
                    mDefenseMaskHead.SetTexture("unlock");
                }
            }

            // Removes any timer already registered under the rebuilt name before creating a new
            // one, so calling SetData again with the same data does not stack two timers.
            Helper.Timer.DestroyTimer(TimerName);
            // Remaining time until arrival: arrival 1100 at server time 1075 gives 25, so the
            // countdown starts, while 0 or less just clears the text.
            var time = cellData.arriveTime - API.GameTime.GetServerTimestamp;
            if (mTimeText != null)
            {
                if (time > 0)
                {
                    // startTime goes in slot 0 and arriveTime in slot 1; OnTimer reads them by
                    // those indexes, so the order must match.
                    var varStore = VarStore.CreateVarStore();
                    varStore.AddInt64(cellData.startTime);
                    varStore.AddInt64(cellData.arriveTime);
                    // Called once directly so the slider and text are filled immediately, rather
                    // than after the first 0.05 second tick.
                    OnTimer(varStore);
                    Helper.Timer.CreateRepeatTimer(TimerName, 0.05f, OnTimer, varStore);
                }
                else
                {
                    mTimeText.text = string.Empty;
                }
            }

        }

        /// <summary>
        /// For an attacking camp the left block gets the Attack sprite and the _06/_09 texts, and
        /// the right block gets Defend with _07/_10. Any other camp value swaps them.
        /// </summary>
        private void TurnSide(GUID_WAR_CAMP side)
        {
            if (side == GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK)
            {
                mLeftImage.ChangeSprite("Attack");
                mRightImage.ChangeSprite("Defend");
                mLeftText.text = API.Text.GetUIString("UI_AllianceWar_06");
                mRightText.text = API.Text.GetUIString("UI_AllianceWar_07");
                mLeftPText.text = API.Text.GetUIString("UI_AllianceWar_09");
                mRightPText.text = API.Text.GetUIString("UI_AllianceWar_10");
            }
            else
            {
                mLeftImage.ChangeSprite("Defend");
                mRightImage.ChangeSprite("Attack");
                mLeftText.text = API.Text.GetUIString("UI_AllianceWar_07");
                mRightText.text = API.Text.GetUIString("UI_AllianceWar_06");
                mLeftPText.text = API.Text.GetUIString("UI_AllianceWar_10");
                mRightPText.text = API.Text.GetUIString("UI_AllianceWar_09");
            }
        }

        /// <summary>
        /// Maps a city type to its display name and passes back, through icon, the name used to
        /// load the building icon. icon is cleared first, so types that reach the default branch
        /// leave it empty and SetData shows the head.
        /// </summary>
        private string GetName(CityType cityType, string param, ref string icon)
        {
            icon = string.Empty;
            switch (cityType)
            {
                case CityType.CONF_CITY_TYPE_FORT:
                case CityType.CONF_CITY_TYPE_SEA_FORT:
                    // Most building types share ProcessBuildName for the label and differ only in
                    // icon name; a fort and a sea fort both use res_T1.
                    icon = "res_T1";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_PRODUCT:
                    icon = "res_T2";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_CASTLE:
                    icon = "res_T5";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_INFO:
                    icon = "res_T4";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_ARENA:
                    icon = "res_T3";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_WARNNING:
                    icon = "res_T6";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_BIGWARNNING:
                    icon = "res_T8";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_SPRING_HOLY:
                    icon = "res_T9";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_RES_HOLY:
                    icon = "res_T10";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_MILITARY:
                    icon = "res_T7";
                    return API.ChatDataTool.ProcessBuildName(param);
                // Bridges and ports use a fixed localized label instead of the incoming name.
                case CityType.CONF_CITY_TYPE_BRIDGE:
                    icon = "res_181";
                    return API.Text.GetUIString("Redeploy_Bridge");
                case CityType.CONF_CITY_TYPE_PORT:
                    icon = "res_185";
                    return API.Text.GetUIString("Redeploy_Port");
                case CityType.CONF_CITY_TYPE_WAR_WARNNING: //联盟据点哨塔
                    icon = "res_T11";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_WAR_FORT: //联盟建筑
                    icon = "res_T12";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_CATAPULT: //抛石机
                    icon = "res_T13";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_COMMAND_POST:
                    icon = "res_T14";
                    return API.ChatDataTool.ProcessBuildName(param);
                case CityType.CONF_CITY_TYPE_BARRACKS:
                    icon = "res_T15";
                    return API.ChatDataTool.ProcessBuildName(param);
                //城池
                case CityType.CONF_CITY_TYPE_C_0:
                // Every city variant listed here shares one icon and takes its label from
                // GetCityString.
                case CityType.CONF_CITY_TYPE_C_1:
                case CityType.CONF_CITY_TYPE_C_2:
                case CityType.CONF_CITY_TYPE_C_3:
                case CityType.CONF_CITY_TYPE_C_4:
                case CityType.CONF_CITY_TYPE_A:
                case CityType.CONF_CITY_TYPE_B:
                case CityType.CONF_CITY_TYPE_S:
                case CityType.CONF_CITY_TYPE_ISLAND:
                case CityType.CONF_CITY_TYPE_BLOCK:
                    icon = "res_C2"; //拼接图片路径后缀
                    return GetCityString(param); //返回按钮显示文本
                default:
                    if (cityType >= CityType.CONF_CITY_TYPE_WONDER_1 && cityType <= CityType.CONF_CITY_TYPE_WONDER_20)
                    {
                        return API.StringHelper.StringBuilder("res_Q",(int) cityType);
                    }

                    // Any other type is processed and localized by region. If the result equals
                    // the raw param, the method returns an empty name: "abc" that comes back as
                    // "abc" shows nothing.
                    string tileName = API.ChatDataTool.ProcessBuildName(param);
                    tileName = API.Text.GetRegionString(tileName);
                    if (tileName == param)
                    {
                        return string.Empty;
                    }
                    return tileName;
            }
        }

        /// <summary>
        /// Localizes the name, then turns the EXTRA_CITY or BRANCH_CITY marker into a prefix. A
        /// localized "EXTRA_CITYRiverton" becomes the ui_landinfo_fushuchengshi text followed by
        /// "Riverton".
        /// </summary>
        private string GetCityString(string param)
        {
            string strName = API.Text.GetRegionString(param);
            //处理“附属城市” “分城” URL_LINK  EXTRA_CITY BRANCH_CITY(只出现其中一个)
            if (strName.Contains("EXTRA_CITY"))
            {
                strName = strName.Replace("EXTRA_CITY", string.Empty);
                strName = API.StringHelper.StringBuilder(API.Text.GetUIString("ui_landinfo_fushuchengshi"), strName);
            }
            if (strName.Contains("BRANCH_CITY"))
            {
                strName = strName.Replace("BRANCH_CITY", string.Empty);
                strName = API.StringHelper.StringBuilder(API.Text.GetUIString("ui_landinfo_fencheng"), strName);
            }
            return strName;
        }

        /// <summary>
        /// Runs every 0.05 seconds from the repeat timer created in SetData, and also once directly
        /// from SetData.
        /// </summary>
        private void OnTimer(VarStore store)
        {
            // If the countdown label is missing, the timer removes itself instead of updating it.
            if (mTimeText == null)
            {
                Helper.Timer.DestroyTimer(TimerName);
                return;
            }

            long startTime = store.GetInt64(0);
            long arriveTime = store.GetInt64(1);
            double value = 0;
            // Uses the fractional server time so the slider moves smoothly between whole seconds.
            double time = arriveTime - API.GameTime.GetDoubleServerTimestamp;
            if (time > 0)
            {
                // Progress is the share of the trip already elapsed. With start 1000, arrival 1100
                // and now 1075, 25 seconds remain and the value is 1 - 25/100 = 0.75. At or past
                // arrival it stays 0 until the finished branch sets it to 1.
                value = 1.0f - time / (arriveTime - startTime);
            }

            mTimeSlider.value = (float)value;

            string str = string.Empty;
            // Remaining seconds are rounded to an int and split into units, and the first non-zero
            // unit picks the format: 3725 seconds is 1 h 2 min 5 s and uses TimeType1.
            TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(time));
            if (t.Days > 0)
            {
                str = API.Text.GetUIString("TimeType0", t.Days, t.Hours, t.Minutes, t.Seconds);
            }
            else if (t.Hours > 0)
            {
                str = API.Text.GetUIString("TimeType1", t.Hours, t.Minutes, t.Seconds);
            }
            else if (t.Minutes > 0)
            {
                str = API.Text.GetUIString("TimeType2", t.Minutes, t.Seconds);
            }
            else if (t.Seconds > 0)
            {
                str = API.Text.GetUIString("TimeType3", t.Seconds);
            }
            else
            {
                // Reached once the rounded remaining time is zero or negative. It shows the
                // arrival text, fills the slider, dispatches UIEvent 1001 carrying 1002, and stops
                // this timer so this branch runs only once.
                mTimeText.text = API.Text.GetUIString("UI_AllianceWar_11");
                mTimeSlider.value = 1;

                VarStore v = VarStore.CreateVarStore();
                v.AddInt(1002);
                var evt = new UIEvent(1001, v);
                DispatchEvent(evt);
                Helper.Timer.DestroyTimer(TimerName);
                return;
            }

            // The chosen duration text is wrapped in the UI_AllianceWar_08 template before
            // display.
            str = API.Text.GetUIString("UI_AllianceWar_08", str);
            mTimeText.text = str;
        }

        private void OnClickEndPos()
        {
            OnClickGotoHandler(mCellInfo.defenseStartPos);
        }

        private void OnClickStartPos()
        {
            OnClickGotoHandler(mCellInfo.attackStartPos);
        }


        /// <summary>
        /// Coordinates outside 0..8192 on either axis are reset to (0, 0); for example, (-1, 500)
        /// becomes (0, 0). Invisible positions are not moved to at all.
        /// </summary>
        private void OnClickGotoHandler(Vector2Int pos)
        {
            if (pos.x < 0 || pos.x > 8192 || pos.y < 0 || pos.y > 8192)
            {
                pos.x = 0;
                pos.y = 0;
            }

            RuinsBattleDataService rdbs = API.DataService.Get<RuinsBattleDataService>();
            if (null != rdbs && rdbs.InvisiblePosInfo(pos.x, pos.y))
            {
                return;
            }

            // Any open alliance battle or alliance panel is closed before the view moves.
            if (API.UIService.StateRunning<AllianceBattlePanelService>())
            {
                API.UIService.Close<AllianceBattlePanelService>();
            }

            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                API.UIService.Close<AlliancePanelService>();
            }

            // In the main scene the world map pans straight to the position; from any other scene
            // the common UI switches to the world scene at that position.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(pos.x, pos.y);
            }
            else
            {
                API.CommonUI.GotoWorldScene(pos.x, pos.y);
            }
        }
    }
}
