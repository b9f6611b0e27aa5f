/*
 * Defines the row data for a city list and the panel that shows it together with relocation
 * controls. CityItemCellData turns either a City (type 0) or an ExtraCity (type 1) into a label
 * and coordinates for one row. In OnShow, CityPanle reads a payload holding the row list and then
 * four resource amounts, and builds its info text from those amounts. It also runs a countdown
 * until the role's vagrant time, keeping the two relocation buttons locked while it runs. Row taps
 * bubble up from the cells and are re-dispatched unchanged. Confirming either relocation prompt
 * sends a city-migration message.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 城市数据
    /// </summary>
    public class CityItemCellData
    {
        /// <summary>
        /// Built from a City: the label key depends on nMainCity, and nCityType is 0.
        /// </summary>
        public CityItemCellData(City city)
        {
            CityUID = city.strUID;
            CityName = city.strName;
            CityType = API.Text.GetUIString(city.nMainCity ? "UIRedeploy4": "ui_landinfo_fencheng");
            CityPosX = city.nPosX;
            CityPosY = city.nPosY;
            nCityType = 0;
        }

        /// <summary>
        /// Built from an ExtraCity: the label uses one fixed key and nCityType is 1, so a row can
        /// tell which source it came from.
        /// </summary>
        public CityItemCellData(ExtraCity city)
        {
            CityUID = city.CityUID;
            CityName = city.CityName;
            CityType = API.Text.GetUIString("ui_landinfo_fushuchengshi");
            CityPosX = city.PosX;
            CityPosY = city.PosY;
            nCityType = 1;
        }
        public string CityUID { get; private set; }

        public string CityName { get; private set; }

        public string CityType { get; private set; }

        public int CityPosX { get; private set; }

        public int CityPosY { get; private set; }
        public int nCityType { get; private set; }
    }

    /// <summary>
    /// 游戏界面面板---城市面板
    /// </summary>
    public class CityPanle: Core.Interface.IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them: the city list's jump (10001) and
        /// set-main-city (10002) taps, and the close request.
        /// </summary>
        public enum CustomEventID
        {
            COVERT_MAIN_CITY = 99001,
            JUMP_TO = 10001,
            COVERT_MAIN_CITY_SET_MAIN = 10002,
        }

        Button mbtnClose;
        LoopVerticalScrollRect mVerticalScrollRect;
        CText mInfo;
        CText mText2;
        CText mText4;
        CImage mCimage4;
        CButton mVargantButton;
        CButton mMoveCityButton;
        CText mVargantCDText;
        /// <summary>
        /// OnShow and OnDestroy share this timer name, so the countdown can be found to replace or
        /// remove it.
        /// </summary>
        const string VargantTimerHandler = "VargantTimerHandler";
        public CityPanle() : base(nameof(CityPanle),true)
        {

        }

        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mInfo = GetChild<CText>("ShowInfo/Text1");
            mText2 = GetChild<CText>("ShowInfo/Text2");
            mText4 = GetChild<CText>("ShowInfo/Text4");
            mCimage4 = GetChild<CImage>("ShowInfo/imgIcon4");

            mVerticalScrollRect = GetChild<LoopVerticalScrollRect>("VerticalScrollRect");
            if (mVerticalScrollRect != null)
            {
                mVerticalScrollRect.SetCellClass<CityItemCell>();
                mVerticalScrollRect.AddEventListener(CityItemCell.JumpTo, OnJumpToHandler);
                mVerticalScrollRect.AddEventListener(CityItemCell.SetMainCity, OnSetMainCityHandler);
            }
            // The vagrant button is shown only when the role's WorldType is above 1; the move-city
            // button is always hidden here.
            bool open = false;
            WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
            if (API.Role.WorldType > 1)
            {
                open = true;
            }
            mVargantButton = GetChild<CButton>("UIFrame/ButtonVargant");
            if (mVargantButton != null)
            {
                mVargantButton.onClick.AddListener(OnClickVargant);
                mVargantButton.gameObject.SetActive(open);
            }
            mMoveCityButton = GetChild<CButton>("UIFrame/ButtonMoveCity");
            if (mMoveCityButton != null)
            {
                mMoveCityButton.onClick.AddListener(OnClickReborn);
                mMoveCityButton.gameObject.SetActive(false);
            }
            mVargantCDText = GetChild<CText>("UIFrame/VargantCD");
        }

        /// <summary>
        /// Both row handlers re-dispatch the cell's bubble event unchanged, so listeners above the
        /// panel receive the original event ID and payload.
        /// </summary>
        private void OnSetMainCityHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnJumpToHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Returns early on a null list or a missing scroll rect. Otherwise it clears the cells,
        /// fills them from an ArrayList copy of the list and refills from index 0, so the view
        /// starts at the top.
        /// </summary>
        public void UpdateCityView(List<CityItemCellData> list)
        {
            if (list == null || mVerticalScrollRect == null)
            {
                return;
            }
            mVerticalScrollRect.ClearCells(false);
            if (list != null)
            {
                mVerticalScrollRect.SetObjectsToFill(new ArrayList(list));
            }
            mVerticalScrollRect.RefillCells(0);
        }

        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null)
            {
                // Position is reset to 0 so reading starts at the first item: the row list object,
                // then four floats in the order wood, food, iron, stone.
                varStore.Position = 0;
                List<CityItemCellData> list = varStore.GetObject() as List<CityItemCellData>;
                UpdateCityView(list);
                // The four floats are read only when the info text exists, so without it reading
                // stops after the list.
                if (mInfo != null)
                {
                    float fMoveReduceWood = varStore.GetFloat();
                    float fMoveReduceFood = varStore.GetFloat();
                    float fMoveReduceIron = varStore.GetFloat();
                    float fMoveReduceStone = varStore.GetFloat();
                    string resInfo = string.Empty;
                    bool isNeedRes = false;

                    // The shown city name is swapped for the UI_QuestionMask string when the ruins
                    // service reports the old main-city position as invisible.
                    string sMoveCityName = API.Role.OccupyMainCity;                   
                    RuinsBattleDataService ruinsDataService = API.DataService.Get<RuinsBattleDataService>();
                    if (ruinsDataService != null)
                    {
                        if (ruinsDataService.InvisiblePosInfo(API.Role.OldMainCityPos.x, API.Role.OldMainCityPos.y))
                        {
                            sMoveCityName = API.Text.GetUIString("UI_QuestionMask");
                        }
                    }

                    // Each positive amount appends its label, the amount truncated to long, and
                    // ';' to resInfo. Example: wood 1200.7, food 0, iron 0 and stone 50 give the
                    // wood entry with 1200, then the stone entry, and set isNeedRes. Zero or
                    // negative amounts add nothing.
                    if (fMoveReduceWood > 0f)
                    {
                        resInfo = API.StringHelper.StringBuilder(API.Text.GetUIString("CarryResType_1"), API.Tools.CurrencyToString((long)fMoveReduceWood, false), ";");
                        isNeedRes = true;
                    }

                    if (fMoveReduceFood > 0f)
                    {
                        isNeedRes = true;
                        resInfo = API.StringHelper.StringBuilder(resInfo, API.Text.GetUIString("CarryResType_2"), API.Tools.CurrencyToString((long)fMoveReduceFood, false), ";");
                    }

                    if (fMoveReduceIron > 0f)
                    {
                        resInfo = API.StringHelper.StringBuilder(resInfo, API.Text.GetUIString("CarryResType_3"), API.Tools.CurrencyToString((long)fMoveReduceIron, false), ";");
                        isNeedRes = true;
                    }

                    if (fMoveReduceStone > 0f)
                    {
                        resInfo = API.StringHelper.StringBuilder(resInfo, API.Text.GetUIString("CarryResType_4"), API.Tools.CurrencyToString((long)fMoveReduceStone, false), ";");
                        isNeedRes = true;
                    }

                    // When resources are needed, the info text includes them and the fourth text
                    // and icon are shown.
                    if (isNeedRes)
                    {
                        mInfo.text = API.Text.GetUIString("UIMyCity006", sMoveCityName, resInfo);
                        if (mText2 != null)
                        {
                            mText2.text = API.Text.GetUIString("UIMyCity007");
                        }
                        if (mText4 != null)
                        {
                            mText4.gameObject.SetActive(true);
                        }
                        if (mCimage4 != null)
                        {
                            mCimage4.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // With no resources needed, the message depends on whether the city was
                        // lost for the ruin reason, and the fourth text and icon are hidden.
                        if( API.Role.LostCityReason == RolePropertyManager.LostCityReasonType.LOST_REASON_RUIN)
                        {
                            mInfo.text = API.Text.GetUIString("UILoseCityByRuinsBattle");
                        }
                        else
                        {
                            mInfo.text = API.Text.GetUIString("UIMyCity002", sMoveCityName);
                        }
                       
                        if (mText4 != null)
                        {
                            mText4.gameObject.SetActive(false);
                        }
                        if (mCimage4 != null)
                        {
                            mCimage4.gameObject.SetActive(false);
                        }
                    }
                }
            }
            // Remaining cooldown is measured in server-timestamp units. Example: VagrantTime 1000
            // with server time 940 gives 60, which starts a count timer of 60 and locks both
            // buttons.
            long lLeftTime = API.Role.VagrantTime - API.GameTime.GetServerTimestamp;
            if (lLeftTime > 0)
            {

                // Any earlier countdown is removed first, so showing the panel again does not run
                // two timers under the same name.
                if (Helper.Timer.IsHaveTimer(VargantTimerHandler))
                {
                    Helper.Timer.DestroyTimer(VargantTimerHandler);
                }
                Helper.Timer.CreateCountTimer(VargantTimerHandler, lLeftTime, OnVargantTimerHandler, null,false);
                if (mMoveCityButton != null)
                {
                    mMoveCityButton.interactable = false;
                }
                if (mVargantButton != null)
                {
                    mVargantButton.interactable = false;
                }
            }
            else
            {
                // No cooldown left: hide the countdown text and unlock both relocation buttons.
                mVargantCDText.gameObject.SetActive(false);
                if (mMoveCityButton != null)
                {
                    mMoveCityButton.interactable = true;
                }
                if (mVargantButton != null)
                {
                    mVargantButton.interactable = true;
                }
            }
            base.OnShow(null);
        }

        /// <summary>
        /// Timer callback: while iCount is above 0 it shows the formatted remaining time and keeps
        /// both buttons locked; at 0 it hides the text and unlocks them. Nothing happens if the
        /// countdown text is missing.
        /// </summary>
        private void OnVargantTimerHandler(int iCount, VarStore varStore)
        {
            if (mVargantCDText != null)
            {
                if (iCount > 0)
                {
                    mVargantCDText.text = API.Text.GetUIString("UIRedeployCD", API.UITools.GetTimeContent1(iCount));
                    mVargantCDText.gameObject.SetActive(true);
                    if (mMoveCityButton != null)
                    {
                        mMoveCityButton.interactable = false;
                    }
                    if (mVargantButton != null)
                    {
                        mVargantButton.interactable = false;
                    }
                }
                else
                {
                    mVargantCDText.gameObject.SetActive(false);
                    if (mMoveCityButton != null)
                    {
                        mMoveCityButton.interactable = true;
                    }
                    if (mVargantButton != null)
                    {
                        mVargantButton.interactable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each prompt puts a single int into the store (8 here, 7 for reborn), and the confirm
        /// callback sends that store unchanged.
        /// </summary>
        public void OnClickVargant()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(8);
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_VargantTips01"), MessageBoxType.OK_CANCEL, OnMsgBoxSureVargant, var);
        }

        public void OnClickReborn()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(7);
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_RebornTips01"), MessageBoxType.OK_CANCEL, OnMsgBoxSureReborn, var);
        }

        /// <summary>
        /// If the city info service is running, its EnableMoveToMainCityWhenChange flag is set
        /// before the migration message is sent. The reborn handler does the same, so only the int
        /// in the store tells the two requests apart.
        /// </summary>
        private void OnMsgBoxSureVargant(VarStore store)
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                API.DataService.Get<CityInfoService>().EnableMoveToMainCityWhenChange = true;
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, store);
        }

        private void OnMsgBoxSureReborn(VarStore store)
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                API.DataService.Get<CityInfoService>().EnableMoveToMainCityWhenChange = true;
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, store);
        }


        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Teardown detaches the close, row and vagrant listeners, removes the countdown timer and
        /// clears the scroll cells.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }           
            if (Helper.Timer.IsHaveTimer(VargantTimerHandler))
            {
                Helper.Timer.DestroyTimer(VargantTimerHandler);
            }
            if (mVerticalScrollRect != null)
            {
                mVerticalScrollRect.RemoveEventListener(CityItemCell.JumpTo, OnJumpToHandler);
                mVerticalScrollRect.RemoveEventListener(CityItemCell.SetMainCity, OnSetMainCityHandler);
                mVerticalScrollRect.ClearCells(false);
                mVerticalScrollRect = null;
            }
            if (mVargantButton != null)
            {
                mVargantButton.onClick.RemoveListener(OnClickVargant);
                mVargantButton = null;
            }
            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            // Closing is requested by dispatching UIEVENT_CLOSE with no payload, leaving the
            // actual close to whoever listens.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
