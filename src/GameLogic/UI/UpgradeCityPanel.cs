/*
 * Builds the city upgrade window, which shows the current city level, the outer-city style icon
 * and, for the next level, a scrolling list of conditions plus an upgrade button with a countdown.
 * FreshUIData is the entry point. It turns an UpgradeCityPanelData into UpgradeCityConditionItem
 * rows and hands them to the loop scroll rect, whose cells are UpgradeCityPanelScrollItem
 * instances. Cells and buttons report clicks by bubbling integer events: the panel handles the
 * cells' goto event itself and bubbles close and upgrade events upward. The panel stays hidden
 * after OnStart until FreshUIData receives usable data, and its single named countdown timer is
 * cleared before each refresh and on destroy.
 */
namespace Civilization.GameLogic.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.Launch.Event;
    using Civilization.Launch.Delegate;
    using Civilization.Core.Helpers;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.Logic.InnerCity;
    using Civilization.Lanuch.Serializer;
    using Civilization.GameLogic.Xml.Serializer;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// List cell for one upgrade condition. It shows a building image or a resource sprite, a
    /// required/current text and a state image greyed when the condition is unmet, plus a goto
    /// button used only for the castle row.
    /// </summary>
    public class UpgradeCityPanelScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Bubble event ID raised by the goto button; UpgradeCityPanel listens for it on its scroll
        /// rect.
        /// </summary>
        public const int UpgradeCityPanelScrollItemGoto = 2001;
        private CRawImage mCRawImage;
        private CImage mResIcon;
        private CText mText;
        private CImage mState;
        private Button mGoToBtn;
        public UpgradeCityPanelScrollItem()
        {
        }

        public override void Init()
        {
            mCRawImage = GetChild<CRawImage>("BuildIcon");
            mResIcon = GetChild<CImage>("ResIcon");
            mText = GetChild<CText>("Text");
            mState = GetChild<CImage>("State");
            // Every child found here is null-checked before use, so a cell prefab lacking any of
            // these parts still works. The goto button starts hidden, and only SetData for an
            // unmet castle row shows it.
            mGoToBtn = GetChild<Button>("CButton");
            if(mGoToBtn!=null)
            {
                mGoToBtn.onClick.AddListener(GotoBtnClick);
                mGoToBtn.gameObject.SetActive(false);
            }
        }

        private void GotoBtnClick()
        {
            // The cell bubbles the click instead of calling the panel, whose listener on the
            // scroll rect receives it.
            DispatchEvent(new BubbleEvent(UpgradeCityPanelScrollItemGoto));
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // A value of any other type still goes to the base, but the cell's widgets are left
            // untouched.
            if(value is UpgradeCityConditionItem)
            {
                UpgradeCityConditionItem Item =(UpgradeCityConditionItem) value;
                // The castle row loads its image from the building resource path and hides the
                // sprite; every other row shows IconStr as a sprite instead.
                if(Item.mType == UpgradeCityConditionItemType.Castle)
                {
                    if (mCRawImage != null)
                    {
                        mCRawImage.gameObject.SetActive(true);
                        API.UITools.SetRawImage(mCRawImage,API.StringHelper.StringBuilder(ResourceDefine.BuildPath,"Building/"),Item.IconStr);
                    }
                    if(mResIcon!=null)
                    {
                        mResIcon.gameObject.SetActive(false);
                    }
                    if(mGoToBtn!=null)
                    {
                        // Goto is offered only while the required castle level is not yet reached.
                        mGoToBtn.gameObject.SetActive(!Item.bAttain);
                    }
                }
                else
                {
                    if (mCRawImage != null)
                    {
                        mCRawImage.gameObject.SetActive(false);
                    }
                    if (mResIcon != null)
                    {
                        mResIcon.gameObject.SetActive(true);
                        mResIcon.ChangeSprite(Item.IconStr);
                    }
                }
                if(mState!=null)
                {
                    // Greyed when the condition is unmet, normal when it is attained.
                    mState.SetGray(!Item.bAttain);
                }
                if(mText!=null)
                {
                    // Value may carry rich-text colour tags built by the panel, such as a red
                    // current amount.
                    mText.text = Item.Value;
                }
            }
        }


        public override void Destroy()
        {
            if(mGoToBtn!=null)
            {
                // Listeners are removed before the base teardown so the button no longer calls
                // back into this cell.
                mGoToBtn.onClick.RemoveAllListeners();
                mGoToBtn = null;
            }
            base.Destroy();
        }

    }

    /// <summary>
    /// Upgrade window; it bubbles its own upgrade event and the shared close event for its owner to
    /// handle.
    /// </summary>
    public class UpgradeCityPanel : IPanel
    {
        /// <summary>
        /// Bubble event ID raised by the upgrade button.
        /// </summary>
        public const int UpgradeCityPanelUpgradeEvent = 1001;
        private Button mCloseBtn;
        private CText mCurrentLevel;
        private CRawImage mCityIcon;
        private CText mCurrentLevelDes;
        private CText mNextTitle;
        private CText mNextLevelDes;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        private Button mUpgradeBtn;
        private CText mUpgradeText;
        private CText mUpgradeTime;
        private GameObject mNextObj;
        private GameObject mMaxObj;
        public UpgradeCityPanel() : base("UpgradeCityPanel", true)
        {
        }
        /// <summary>
        /// Write-only switch that shows or hides the whole prefab; it does nothing while the prefab
        /// is null.
        /// </summary>
        private bool Active
        {
            set
            {
                if (moPrefab != null)
                {
                    moPrefab.SetActive(value);
                }
            }
        }
        public override void OnStart()
        {
            base.OnStart();
            mCloseBtn = GetChild<Button>("Close");
            if(mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseHandler);
            }
            mCurrentLevel = GetChild<CText>("NameLevel");
            mCityIcon = GetChild<CRawImage>("Left/Icon");
            mCurrentLevelDes = GetChild<CText>("Des");
            mNextTitle = GetChild<CText>("NextLevel/NextLevel");
            mNextLevelDes = GetChild<CText>("NextLevel/Item/BuffDes");
            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("NextLevel/LoopScrollRect");
            if(mLoopVerticalScrollRect != null)
            {
                // Cells are created as UpgradeCityPanelScrollItem, and their goto events, bubbling
                // up to the scroll rect, are routed to BtnClick.
                mLoopVerticalScrollRect.SetCellClass<UpgradeCityPanelScrollItem>();
                mLoopVerticalScrollRect.AddEventListener(UpgradeCityPanelScrollItem.UpgradeCityPanelScrollItemGoto, BtnClick);
            }

            mUpgradeBtn = GetChild<Button>("NextLevel/CButton");
            mUpgradeText = GetChild<CText>("NextLevel/CButton/Text");
            mUpgradeTime = GetChild<CText>("NextLevel/CButton/Timer");
            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.AddListener(OnUpgradeBtnClick);
            }
            // NextLevel and MaxLevel are alternative sections; FreshUIData shows exactly one of
            // them when both exist.
            mNextObj = GetChild("NextLevel");
            mMaxObj = GetChild("MaxLevel");
            // Kept hidden until FreshUIData gets usable data.
            Active = false;
        }

        private void BtnClick(BubbleEventBase bEvent)
        {
            // Moves to the main city scene at a fixed camera position, whichever cell raised the
            // event.
            API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, new Vector3(-3.3f, 6.1f, -0.1f));
        }
        public override void OnShow(VarStore varStore)
        {
            // The incoming store is not forwarded; the base receives null.
            base.OnShow(null);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The countdown is stopped first so its callback stops writing to the timer text once
            // the panel is torn down.
            Helper.Timer.DestroyTimer("UpgradeCityPanel");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }
            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.RemoveListener(OnUpgradeBtnClick);
            }
            if(mLoopVerticalScrollRect !=null)
            {
                // Cells are cleared and the goto listener removed before the reference is dropped,
                // mirroring the setup in OnStart.
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect.RemoveEventListener(UpgradeCityPanelScrollItem.UpgradeCityPanelScrollItemGoto, BtnClick);
                mLoopVerticalScrollRect = null;
            }

            mCurrentLevel = null;
            mCityIcon = null;
            mCurrentLevelDes = null;
            base.OnDestroy();

        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent((int)GUIEventID.Close));
        }

        private void OnUpgradeBtnClick()
        {
            DispatchEvent(new BubbleEvent(UpgradeCityPanelUpgradeEvent));
        }

        public void FreshUIData(UpgradeCityPanelData data)
        {
            // Without level data nothing is drawn and the panel keeps whatever visibility it had.
            if(data == null || data.mUpgradeCityLevelData == null)
            {
                return;
            }
            if (mNextTitle != null)
            {
                // The title receives the level after data.level as its format argument; for
                // example, level 3 passes 4.
                mNextTitle.text = API.Text.GetUIString("UIBuildUpGrade1", data.level + 1);
            }
            if (mNextObj != null && mMaxObj !=null)
            {
                // An empty NextDes marks the top level, so the next-level section is swapped for
                // the max-level one.
                if (string.IsNullOrEmpty(data.mUpgradeCityLevelData.NextDes))
                {
                    mNextObj.gameObject.SetActive(false);
                    mMaxObj.gameObject.SetActive(true);
                }
                else
                {
                    mNextObj.gameObject.SetActive(true);
                    mMaxObj.gameObject.SetActive(false);
                }
            }

            // Only reached with valid data, after the sections above are chosen.
            Active = true;
            if(mCurrentLevel != null)
            {
                mCurrentLevel.text = API.Text.GetUIString("UpgradeCityPanel002", data.mUpgradeCityLevelData.ID);
            }
            // The city icon comes from the outer-city style config. The last comma-separated entry
            // of Img names an atlas whose texture is shown; for example, "a,b,c" loads the atlas c
            // under TileMap/TileMapNGUI/Perfabs/. A missing serializer, style entry or atlas
            // leaves the previous texture in place.
            var styleSer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if(styleSer!=null)
            {
                var StyleInfo = styleSer.GetDataByID(API.Role.OuterCityStyle, STYLE_TYPE.STYLE_TYPE_OUTER);
                if(StyleInfo !=null)
                {
                    if(mCityIcon!= null)
                    {
                        string path = string.Empty;
                        var imgs = StyleInfo.Img.Split(',');
                        if(imgs !=null && imgs.Length>0)
                        {
                            var iconStr = imgs[imgs.Length-1];
                            path = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", iconStr);
                            var atlasResInfo = Helper.Asset.LoadAsset<UIAtlas>(path);
                            if(atlasResInfo!=null)
                            {
                                mCityIcon.texture = atlasResInfo.texture;
                            }
                        }
                    }
                }
            }
            if(mCurrentLevelDes != null)
            {
                mCurrentLevelDes.text = API.Text.GetUIString(data.mUpgradeCityLevelData.CurrentDes);
            }
            if(mNextLevelDes!=null)
            {
                mNextLevelDes.text = API.Text.GetUIString(data.mUpgradeCityLevelData.NextDes);
            }
            

            // Rows are built in a fixed order: castle first, then crop, wood, metal and stone,
            // each resource only when its requirement is above zero.
            List<UpgradeCityConditionItem> listData = new List<UpgradeCityConditionItem>();
            int curCastleLevel = data.CastleLevel;
            int nextCastleLevel = data.mUpgradeCityLevelData.NextCastleLevel;
            // The castle icon is read from the InnerCityBuild config of the player's inner-city
            // style, located by the style enum's name under the XML path.
            var caSe = API.Serial.GetSerializer<InnerCityBuildSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "InnerCityBuild"));
            if (caSe != null)
            {
                var resInfo = caSe.GetBuildInfo((int)Civilization.Logic.InnerCity.BuildType.BUILD_TYPE_CASTLE);
                if (resInfo != null)
                {
                    UpgradeCityConditionItem item = new UpgradeCityConditionItem();
                    item.IconStr = resInfo.BuildIcon;
                    item.mType = UpgradeCityConditionItemType.Castle;
                    // Value reads required/current, with current in red when it is short. For
                    // example, next 5 and current 3 gives "label     5/3" with 3 in red and
                    // bAttain false, which also makes the cell show its goto button. A current
                    // level equal to or above the required one counts as attained.
                    if (nextCastleLevel > curCastleLevel)
                    {
                        item.Value = API.StringHelper.StringBuilder(API.Text.GetUIString("UpgradeCityPanel003"),"     ", nextCastleLevel,"/", "<color=#FF0000>", curCastleLevel, "</color>");
                        item.bAttain = false;
                    }
                    else
                    {
                        item.Value = API.StringHelper.StringBuilder(API.Text.GetUIString("UpgradeCityPanel003"), "     ", nextCastleLevel,"/", curCastleLevel);
                        item.bAttain = true;
                    }
                    listData.Add(item);
                }
            }
            // Resource rows are skipped entirely unless ResourceInfoService is running. Held
            // amounts come from that service and required amounts from the level data.
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                var resSe = API.DataService.Get<ResourceInfoService>();
                if (resSe != null)
                {
                    if (data.mUpgradeCityLevelData.Res.Crop > 0)
                    {
                        string strIcon = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", ((int)ServerData.ResType.RESOURCE_TYPE_CROP)));
                        long nummy = data.mUpgradeCityLevelData.Res.Crop;
                        long realNum = resSe.Crop;
                        var item = getUpgradeCityConditionItem(UpgradeCityConditionItemType.Res, strIcon, nummy, realNum);
                        listData.Add(item);
                    }
                    if (data.mUpgradeCityLevelData.Res.Wood > 0)
                    {
                        string strIcon = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", ((int)ServerData.ResType.RESOURCE_TYPE_WOOD)));
                        long nummy = data.mUpgradeCityLevelData.Res.Wood;
                        long realNum = resSe.Wood;

                        var item = getUpgradeCityConditionItem(UpgradeCityConditionItemType.Res, strIcon, nummy, realNum);
                        listData.Add(item);
                    }
                    if (data.mUpgradeCityLevelData.Res.Metal > 0)
                    {
                        string strIcon = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", ((int)ServerData.ResType.RESOURCE_TYPE_METAL)));
                        long nummy = data.mUpgradeCityLevelData.Res.Metal;
                        long realNum = resSe.Metal;
                        var item = getUpgradeCityConditionItem(UpgradeCityConditionItemType.Res, strIcon, nummy, realNum);
                        listData.Add(item);
                    }
                    if (data.mUpgradeCityLevelData.Res.Stone > 0)
                    {
                        string strIcon = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", ((int)ServerData.ResType.RESOURCE_TYPE_STONE)));
                        long nummy = data.mUpgradeCityLevelData.Res.Stone;
                        long realNum = resSe.Stone;
                        var item = getUpgradeCityConditionItem(UpgradeCityConditionItemType.Res, strIcon, nummy, realNum);
                        listData.Add(item);
                    }
                }
            }

            // The list is replaced, not merged: old cells are cleared before the new rows are
            // filled and drawn.
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(listData));
                mLoopVerticalScrollRect.RefreshCells();
            }
            if(mUpgradeText!=null && mUpgradeTime != null)
            {
                // Only one countdown exists under this name, so any earlier one is removed before
                // deciding whether to start another.
                if(Helper.Timer.IsHaveTimer("UpgradeCityPanel"))
                {
                    Helper.Timer.DestroyTimer("UpgradeCityPanel");
                }
                // -1 means no upgrade is running, so the button shows its idle label and no timer.
                if(data.UpgradeTime == -1)
                {
                    mUpgradeText.text = API.Text.GetUIString("UIFacility2");
                    mUpgradeTime.text = string.Empty;
                }
                else
                {
                    mUpgradeText.text = API.Text.GetUIString("BuildDetail004");
                    long curTime = API.GameTime.ServerUtcTime;
                    // UpgradeTime is an absolute server timestamp, so the remaining seconds are
                    // its difference from now. For example, 1000 minus 940 leaves 60 seconds,
                    // which are shown formatted and then counted down.
                    long count = data.UpgradeTime - API.GameTime.GetServerTimestamp;
                    mUpgradeTime.text = API.Tools.ConvertSecondToDate(count);
                    Helper.Timer.CreateCountTimer("UpgradeCityPanel", count, (count1, varstore1) =>
                    {
                        // Once the count reaches zero or below, the timer text is cleared.
                        if (count1 > 0)
                        {
                            mUpgradeTime.text = API.Tools.ConvertSecondToDate(count1);
                        }
                        else
                        {
                            mUpgradeTime.text = string.Empty;
                        }
                    });
                }
                
            }
        }

        /// <summary>
        /// Builds a resource row. current receives the required amount and total the amount held,
        /// and the row is attained when the held amount is at least the required one. For example,
        /// current 500 and total 300 gives "500/300" with 300 in red and bAttain false; a total of
        /// 500 counts as attained.
        /// </summary>
        private UpgradeCityConditionItem getUpgradeCityConditionItem(UpgradeCityConditionItemType type, string IconStr,long current, long total)
        {
            UpgradeCityConditionItem item = new UpgradeCityConditionItem();
            item.mType = type;
            item.IconStr = IconStr;
            if( total >= current)
            {
                item.Value = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(current), "/", API.Tools.CurrencyToString(total));
                item.bAttain = true;
            }
            else
            {
                item.Value = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(current), "/", "<color=#FF0000>", API.Tools.CurrencyToString(total) , "</color>");
                item.bAttain = false;
            }
            return item;


        }
    }
}
