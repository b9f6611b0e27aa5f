/*
 * Scroll-list cells for choosing a fort to send troops from, plus the drag logic for general
 * cards. FortItemCell takes a FortItemCellData and fills the fort icon, the troop and stamina
 * sliders, the distance and the arrival time. It decides whether the item button can be clicked by
 * comparing the fort's level with a level required by who owns the target. Any state messages go
 * into a nested scroll of FortItemStateCell. Each button click sends a UI event carrying the
 * cell's data object. GeneralCardDragLogic builds a HeroItem on the dragged clone, returns the
 * clone to the pool when a drag ends, and sends bubble events when a card is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Cell view for one fort. Init must run before SetData, because SetData writes to the child
    /// widgets that Init looks up.
    /// </summary>
    public class FortItemCell : ScrollCellBase
    {
        private CRawImage mImageBuild;

        private GameObject mStateObj;
        private LoopVerticalScrollRect mStateScroll;

        private CButton mCityBtn;
        private CButton mItemBtn;

        private CText mCityNameTxt;
        private CText mMovTimeTxt;
        private CText mDistanceTxt;

        private CText mTroopsCountTxt;
        private Slider mTroopsSlider;
        private CText mPhyTxt;
        private CText mWarningTxt;
        private Slider mPhySlider;

        /// <summary>
        /// Never assigned or read within this class.
        /// </summary>
        ArmyShowItem showItem;
        public override void Init()
        {
            mImageBuild = GetChild<CRawImage>("BaseFort/Fort/Component/Mask/Icon");

            mStateObj = GetChild("BaseFort/state");

            mStateScroll = GetChild<LoopVerticalScrollRect>("BaseFort/state/StateScroll");

            mCityNameTxt = GetChild<CText>("CityBtn/txtCityName");

            mMovTimeTxt = GetChild<CText>("Time/txtTime");

            mDistanceTxt = GetChild<CText>("Distance/txtDistance");

            mTroopsCountTxt = GetChild<CText>("SliderTroops/SliderText");
            mTroopsSlider = GetChild<Slider>("SliderTroops");
            mPhyTxt = GetChild<CText>("SliderPhyPower/SliderText");
            mPhySlider = GetChild<Slider>("SliderPhyPower");

            mCityBtn = GetChild<CButton>("CityBtn");
            // Both listeners added here are removed in Destroy.
            mCityBtn.onClick.AddListener(OnClickCityHandler);
            mItemBtn = GetChild<CButton>("BaseFort/Fort/Component/imgFrame");
            mItemBtn.onClick.AddListener(OnClickItemHandler);
        }
        /// <summary>
        /// Fills the cell from a FortItemCellData and does nothing for any other value. The steps
        /// run in order: icon, required level, config range, texts and sliders, distance, reach
        /// time, interactability, then state messages. Several early returns leave the later
        /// widgets as they were.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);

            FortItemCellData tCity = value as FortItemCellData;
            if (tCity == null)
                return;

            List<FortItemStateCellData> listState = new List<FortItemStateCellData>();

            // Fort type 0 and every other type each load a different atlas. If the atlas fails to
            // load, the texture is left unchanged.
            if (tCity.nFortType == 0)
            {
                string asset = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", "res_T12");

                UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(asset);
                if (atlas != null)
                {
                    mImageBuild.texture = atlas.texture;
                }
            }
            else
            {
                string asset = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", "res_T1");

                UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(asset);
                if (atlas != null)
                {
                    mImageBuild.texture = atlas.texture;
                }
            }

            // The required fort level defaults to 2. It drops to 1 when the target has neither an
            // alliance nor a player, or when it belongs to the player's own non-empty guild. For
            // example, a target held by another alliance keeps 2.
            int fortBuildLevel = 2;
            // The building at the target is checked first. The tile info is used only when there
            // is no building there.
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tCity.DesPos.x, (ushort)tCity.DesPos.y);
            if (buildInfo != null)
            {
                if (string.IsNullOrEmpty(buildInfo.AllianceName) && string.IsNullOrEmpty(buildInfo.PlayerName))
                {
                    fortBuildLevel = 1;
                }
                else if (buildInfo.AllianceName == API.Role.GuildName && !string.IsNullOrEmpty(API.Role.GuildName))
                {
                    fortBuildLevel = 1;
                }
            }
            else
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)tCity.DesPos.x, (ushort)tCity.DesPos.y);
                if (tileInfo != null)
                {
                    if (string.IsNullOrEmpty(tileInfo.AllianceName) && string.IsNullOrEmpty(tileInfo.PlayerName))
                    {
                        fortBuildLevel = 1;
                    }
                    else if (tileInfo.AllianceName == API.Role.GuildName && !string.IsNullOrEmpty(API.Role.GuildName))
                    {
                        fortBuildLevel = 1;
                    }
                }
            }

            // If the config serializer is missing, the method returns after setting only the icon.
            GameConfigSerializer GameConfigData = API.Serial.GetSerializer<GameConfigSerializer>();
            if (GameConfigData == null)
                return;

            // Fort type 0 and other types read different config keys for the allowed range.
            // IntParse falls back to 0, so a missing value makes any distance above 0 out of
            // range.
            int fortOfferMaxDistance = API.Tools.IntParse(GameConfigData.GetGameConfigById(tCity.nFortType == 0 ? "GuildWarFortDistance" : "AllianceWarFortDistance"), 0);

            mCityNameTxt.text = tCity.mCityName;

            string troopsStr = string.Empty;
            // A usable count of 0 is wrapped in the red UI style. Otherwise it is shown plainly,
            // as in "5/10".
            if (tCity.mUseableTroopsCount == 0)
            {
                troopsStr = API.Text.GetUIString("StaticsFontColorRed2", API.StringHelper.StringBuilder(tCity.mUseableTroopsCount.ToString(), "/", tCity.mTroopsCountLimit.ToString()));
            }
            else
            {
                troopsStr = API.StringHelper.StringBuilder(tCity.mUseableTroopsCount.ToString(), "/", tCity.mTroopsCountLimit.ToString());
            }

            mTroopsCountTxt.text = troopsStr;
            // This guard avoids dividing by zero. For example, 5 usable of a limit of 10 sets the
            // slider to 0.5.
            if (tCity.mTroopsCountLimit == 0)
            {
                mTroopsSlider.value = 0F;
            }
            else
            {
                mTroopsSlider.value = (float)tCity.mUseableTroopsCount / (float)tCity.mTroopsCountLimit;
            }

            // Stamina is treated as a 0 to 100 scale, so 75 shows as "75/100" and a slider value
            // of 0.75.
            mPhyTxt.text = API.StringHelper.StringBuilder(tCity.mTroopsPhy, "/", 100);
            mPhySlider.value = tCity.mTroopsPhy / 100F;

            IntVector2 fortPose = new IntVector2(tCity.FortPos.x, tCity.FortPos.y);
            IntVector2 mapPos = new IntVector2(tCity.DesPos.x, tCity.DesPos.y);
            int distance = IntVector2.Distance(fortPose, mapPos);
            mDistanceTxt.text = distance.ToString();

            // When the target is beyond the configured range, the can't-reach text is shown and
            // the method returns before any path is calculated.
            if (distance > fortOfferMaxDistance)
            {
                mMovTimeTxt.text = API.Text.GetUIString("ChooseArmyPanel_CantReach");
                return;
            }

            // A cell whose inherited index is 3 or more shows the placeholder text in place of a
            // time and returns early.
            if (index >= 3)
            {
                mMovTimeTxt.text = API.Text.GetUIString("UI_QuestionMask");
                return;
            }

            List<IntVector2> vPath = new List<IntVector2>();
            long moveTimestamp = 0;

            //按出征行军方式计算到达目的地时间
            int canReach = 0;
            if (tCity.mTroopsSpeed > 0)
            {
                canReach = FighterHelper.Instance.GetReachTime(fortPose, mapPos, tCity.marchType, tCity.mTroopsSpeed, ref moveTimestamp, ref vPath);
                // With a speed set, the button is enabled only when the path can be reached (1)
                // and the fort meets the required level. With no speed but a positive limit, it
                // needs level 2 or more. Otherwise the button is disabled.
                Interactable = canReach == 1 && tCity.nBuildLevel >= fortBuildLevel;
            }
            else if (tCity.mTroopsCountLimit > 0)
            {
                Interactable = tCity.nBuildLevel >= 2;
            }
            else
            {
                Interactable = false;
            }

            // This message is added only when the fort level is below the requirement. It carries
            // the required level, 1 or 2.
            if (tCity.nBuildLevel < fortBuildLevel)
            {
                listState.Add(new FortItemStateCellData(API.Text.GetUIString("UI_WarSelPanel11", fortBuildLevel)));
            }

            string arrive = string.Empty;

            if (canReach == 1)
            {
                // The travel seconds are added to DateTime's zero value and formatted as
                // hours:minutes:seconds, so 3725 becomes 01:02:05. The day part is dropped, so
                // travel times of 24 hours or more wrap around.
                System.DateTime dyt = new System.DateTime();
                dyt = dyt.AddSeconds(moveTimestamp);
                string TimeString = API.StringHelper.StringBuilder(dyt.Hour.ToString("00"), ":", dyt.Minute.ToString("00"), ":", dyt.Second.ToString("00"));

                arrive = TimeString;
            }
            else if (canReach == -1)
            {
                arrive = API.Text.GetUIString("ChooseArmyPanel_CantReach");
            }
            else if (canReach == 0)
            {
                if (distance > fortOfferMaxDistance)
                {
                    arrive = API.Text.GetUIString("ChooseArmyPanel_PathDistance", distance);
                }
                else
                {
                    arrive = API.Text.GetUIString("ChooseArmyPanel_CantReach");
                }

            }

            mMovTimeTxt.text = arrive;
            // The state area is shown only when there is at least one message.
            if (mStateObj != null)
                mStateObj.SetActive(listState.Count > 0);

            if (mStateScroll)
            {
                // The scroll is cleared on every SetData so that messages from an earlier fort
                // don't linger when the cell is reused.
                mStateScroll.SetCellClass<FortItemStateCell>();
                mStateScroll.ClearCells(false);
                if (listState != null && listState.Count > 0)
                {
                    mStateScroll.SetObjectsToFill(new System.Collections.ArrayList(listState));
                }
            }

        }
        /// <summary>
        /// A write-only shortcut that enables or disables the item button.
        /// </summary>
        private bool Interactable
        {
            set
            {
                mItemBtn.interactable = value;
            }
        }
        /// <summary>
        /// Sends the city-click event with the cell's current data object, which the receiver reads
        /// from the VarStore.
        /// </summary>
        private void OnClickCityHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(this.m_data);

            DispatchEvent(new UIEvent(ChooseFortPanel.OnClickFortCityEvent, var));
        }
        /// <summary>
        /// Sends the item-click event with the cell's data object. The button is disabled when
        /// SetData sets Interactable to false.
        /// </summary>
        private void OnClickItemHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(this.m_data);

            DispatchEvent(new UIEvent(ChooseFortPanel.OnClickFortItemEvent, var));
        }
        /// <summary>
        /// Removes the listeners added in Init and drops the button references, then runs the base
        /// cleanup.
        /// </summary>
        public override void Destroy()
        {
            if (mCityBtn != null)
            {
                mCityBtn.onClick.RemoveListener(OnClickCityHandler);
                mCityBtn = null;
            }
            if (mItemBtn != null)
            {
                mItemBtn.onClick.RemoveListener(OnClickItemHandler);
                mItemBtn = null;
            }
            base.Destroy();
        }
    }

    /// <summary>
    /// Data for one fort row. Most values are fixed in the constructor. DesPos, marchType,
    /// nBuildLevel, nFortType and the army counts stay settable, and DesPos is (0,0) until it is
    /// assigned.
    /// </summary>
    public class FortItemCellData
    {
        public string _cityName;

        public FortItemCellData(string cityName, Vector2Int fortPos, string cityUID, int troopsCount, int troopsPhy, int troopsCountLimit, int troopsCountMax, float troopsSpeed, int fortLevel, int fortType, int hurtArmyAmoun, int movingArmyAmoun,
            int herosNotFullAmoun, int soldiersNotFullAmoun, int tiredArmyAmoun, int index = -1)
        {
            mCityName = cityName;//城市名
            CityUID = cityUID;
            mUseableTroopsCount = troopsCount;//兵力
            mTroopsCountLimit = troopsCountLimit;//可用兵力
            mTroopsCountMax = troopsCountMax;//总兵力
            mTroopsSpeed = troopsSpeed;//直线速度
            mTroopsPhy = troopsPhy;//体力最小的
            FortPos = fortPos;//要塞的位置

            nBuildLevel = fortLevel;//要塞的等级
            nFortType = fortType;//是否发起人的要塞

            hurtArmyAmount = hurtArmyAmoun;
            movingArmyAmount = movingArmyAmoun;
            herosNotFullAmount = herosNotFullAmoun;
            soldiersNotFullAmount = soldiersNotFullAmoun;
            tiredArmyAmount = tiredArmyAmoun;

            this.index = index;
        }

        /// <summary>
        /// Each read passes the stored raw name through ProcessBuildName. The processed text is not
        /// cached.
        /// </summary>
        public string mCityName
        {
            get
            {
                return API.ChatDataTool.ProcessBuildName(_cityName);//要转义一下
            }
            private set
            {
                _cityName = value;
            }
        }

        public string CityUID
        {
            get; private set;
        }//要塞ID
        public Vector2Int FortPos
        {
            get; private set;
        }//要塞位置   

        public Vector2Int DesPos
        {
            get;
            set;
        }//发兵目标

        /// <summary>
        /// Recomputed on every read from FortPos and the current DesPos. It returns the integer
        /// distance as a float.
        /// </summary>
        public float Distance
        {
            get
            {
                var posCity = new IntVector2(FortPos.x, FortPos.y);
                var posTarget = new IntVector2(DesPos.x, DesPos.y);
                int distance = IntVector2.Distance(posCity, posTarget);
                return distance;
            }
        }//与选中目标的距离
        public MarchType marchType
        {
            get;
            set;
        }

        public int mUseableTroopsCount
        {
            get; private set;
        }//兵力
        public int mTroopsCountLimit
        {
            get; private set;
        }//可用兵力
        public int mTroopsCountMax
        {
            get; private set;
        }//总兵力
        public float mTroopsSpeed
        {
            get; private set;
        }//直线速度
        public int mTroopsPhy
        {
            get; private set;
        }//体力-最小
        public int index
        {
            get;
            private set;
        }
        public int nBuildLevel
        {
            get;
            set;
        }//要塞等级
        public int nFortType
        {
            get;
            set;
        }

        public int hurtArmyAmount
        {
            get;
            set;
        }

        public int movingArmyAmount
        {
            get;
            set;
        }

        public int herosNotFullAmount
        {
            get;
            set;
        }

        public int soldiersNotFullAmount
        {
            get;
            set;
        }

        public int tiredArmyAmount
        {
            get;
            set;
        }

        /// <summary>
        /// 按行军方式计算到达目的地时间
        /// </summary>
        public long GetMoveTimer(ref int bcanReach)
        {
            var posCity = new IntVector2(FortPos.x, FortPos.y);
            var posTarget = new IntVector2(DesPos.x, DesPos.y);
            int distance = IntVector2.Distance(posCity, posTarget);

            List<IntVector2> vPath = new List<IntVector2>();
            long moveTimestamp = 0;

            //按出征行军方式计算到达目的地时间

            int canReach = 0;
            if (mTroopsSpeed > 0)
            {
                canReach = FighterHelper.Instance.GetReachTime(posCity, posTarget, marchType, mTroopsSpeed, ref moveTimestamp, ref vPath);
            }
            bcanReach = canReach;//0 ，-1，1
            return moveTimestamp;
        }

    }
    public class FortItemStateCellData
    {
        public string stateContent;

        public FortItemStateCellData(string content)
        {
            stateContent = content;
        }
    }
    /// <summary>
    /// A single text row in the fort cell's state scroll. The text component sits on the cell's own
    /// object.
    /// </summary>
    public class FortItemStateCell : ScrollCellBase
    {
        #region UI

        private CText mStateTxt;

        #endregion
        ArmyShowItem showItem;
        public override void Init()
        {
            mStateTxt = GetComponent<CText>();
        }
        /// <summary>
        /// Shows the message only when the value is a FortItemStateCellData and the text component
        /// exists.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            FortItemStateCellData tCity = value as FortItemStateCellData;
            if (mStateTxt != null && tCity != null)
            {
                mStateTxt.text = tCity.stateContent;
            }
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }

    /// <summary>
    /// Drag behaviour for a general card. The card's owner must set general, and can set bCanDrag,
    /// before a drag starts.
    /// </summary>
    public class GeneralCardDragLogic : ScrollDragBaseLogic
    {
        /// <summary>
        /// These bubble-event ids tell a drop on a target apart from a drop back onto the scroll.
        /// </summary>
        public const int DROP_GENERAL = 1101;
        public const int DROP_SCROLLL = 1102;

        public General general;
        public Transform transform;

        private HeroItem mHeroItem;

        public bool bCanDrag = true;
        public GeneralCardDragLogic(ScrollRectPool pool, CHorizontalCardLayoutGroup group)
            : base()
        {
            this.scrollRectPool = pool;
            this.group = group;
        }

        /// <summary>
        /// Puts a HeroItem on the drag clone, reusing an existing one or adding a new one. It then
        /// sets the state label by priority: in an army, then hurt, then tired, then blank. A
        /// general who is both in an army and hurt shows the army text.
        /// </summary>
        protected override void DragBeginInit(GameObject cloneObj)
        {
            if (general != null)
            {
                // The tired threshold comes from config and falls back to 0, so stamina at or
                // below it counts as tired.
                int Stamina = API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"), 0);
                mHeroItem = cloneObj.GetComponent<HeroItem>();
                if (mHeroItem == null)
                    mHeroItem = cloneObj.AddComponent<HeroItem>();
                mHeroItem.Init(null);

                mHeroItem.SetData(general, true, null);

                if (!string.IsNullOrEmpty(general.strArmyID))
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("UIFormation3"));
                }
                else if (general.lHurtTime > API.GameTime.GetServerTimestamp)
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus3"));
                }
                else if (general.nStamina <= Stamina)
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus2"));
                }
                else
                {
                    mHeroItem.SetTextGeneralState(string.Empty);
                }
            }
        }

        /// <summary>
        /// A drag starts only when a general is set and dragging is allowed.
        /// </summary>
        protected override bool IsBeginDrag(GameObject dragObj)
        {
            if (general == null || !bCanDrag)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The clone goes back to the pool whatever the drop target was.
        /// </summary>
        public override void OnEndDrag(DropHandler dropHandler)
        {
            if (cloneObj != null)
            {
                scrollRectPool.ReturnObjectToPool(cloneObj.GetComponent<PoolObject>());
            }
        }

        /// <summary>
        /// A drop on ScrollBackDrop returns the clone to the pool, sends DROP_SCROLLL with the army
        /// index and the general, and clears general and transform. Later drops then send nothing
        /// until a new general is set. Any other drop sends DROP_GENERAL with the handler and the
        /// general, provided dragging is allowed.
        /// </summary>
        public override void OnDrop(DropHandler dropHandler)
        {
            //回收
            if (dropHandler is ScrollBackDrop)
            {
                if (general != null && cloneObj != null)
                {
                    scrollRectPool.ReturnObjectToPool(cloneObj.GetComponent<PoolObject>());
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(general.nArmyIndex);
                    var.AddObject(general);
                    DispatchEvent(new Launch.Event.BubbleEvent(DROP_SCROLLL, var));
                    general = null;
                    transform = null;
                }
            }
            else if (general != null && bCanDrag)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(dropHandler);
                var.AddObject(general);
                DispatchEvent(new Launch.Event.BubbleEvent(DROP_GENERAL, var));
            }
        }
    }
}
