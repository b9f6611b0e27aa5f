/*
 * Runs the main in-game HUD as one panel split into nine screen regions. Each region is driven by
 * its own BaseMainPart subclass in mMainPartArray and is parented to a matching child transform
 * that OnStart collects. After starting every part, OnStart subscribes to the bubble events the
 * parts raise, and each handler relays the event upward by dispatching a panel event with the same
 * id, sometimes keeping or rewrapping its data. Outside game code talks back down through public
 * methods that cast one fixed array slot to its concrete part type and forward the call. OnShow,
 * OnHide and OnDestroy pass the lifecycle on to all nine parts, while a repeating timer started in
 * OnStart toggles the right-middle region until the guide condition is met.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{

    /// <summary>
    /// HUD panel that owns nine region parts and acts as the hub between them and the panel's own
    /// listeners. A part never dispatches straight to outside code; every outward event passes
    /// through one of the private relay handlers below.
    /// </summary>
    public class MainPanel : IPanel
    {

        /// <summary>
        /// Event ids run consecutively from 285 to 324 and serve in both directions. Parts raise
        /// them toward this panel, and the panel re-dispatches events with the same id to its own
        /// listeners. A new id therefore has to be distinct from every existing one here, or the
        /// wrong handler fires.
        /// </summary>
        public const int SELECT_MARCH_HANDLE = 285;

        public const int CLICK_MIP_MAP = 286;

        public const int GOTO_CITY_POS = 287;

        public const int OPEN_GM = 288;

        public const int RETREAT_MARCH = 289;

        public const int CLICK_MAIL = 290;

        public const int CLICK_BAG = 291;

        public const int CLICK_INNER_BAG = 292;

        public const int CLICK_TASK = 293;

        public const int CLICK_ALLIANCE = 294;

        public const int CLICK_CITY = 295;

        public const int CLICK_REPORT = 296;

        public const int CLICK_INNER_GM = 297;

        public const int CLICK_INNER_CITY = 298;

        public const int CLICK_CHAT = 299;

        public const int QUERY_FIGHT = 300;

        public const int CLICK_ARMY = 301;

        public const int CLICK_Trend = 302;

        public const int CLICK_RANK = 303;

        public const int CLICK_LandInfo = 304;

        public const int CLICK_ResInfo = 305;

        public const int CLICK_SHOP = 306;

        public const int CLICK_ACTIVITY = 307;

        public const int CLICK_LOGIN_ACTIVITY = 308;

        public const int CLICK_ARMY_CNT_ACTIVITY = 309;

        public const int CLICK_ARENA = 310;

        public const int CLICK_SENEVNLOGIN = 311;

        public const int CLICK_WELFARE = 312;

        public const int CLICK_ALLIANCEACTIVITY = 313;

        public const int CLICK_GROWTHBUTTON = 314;

        public const int CLICK_SEARCH = 315;

        public const int CLICK_RUINS_BATTLE = 316;

        public const int CLICK_FACEBOOK = 317;

        public const int CLICK_BINDPHONE = 318;

        public const int CLICK_OTHERTASK = 319;

        public const int CLICK_AMERICA_TREASURE = 320;

        public const int CLICK_OCEANIA_TREASURE = 321;

        public const int CLICK_Blue_Diamond = 322;

        public const int CLICK_QQ_Welfare = 323;

        public const int CLICK_INTRADUCTION = 324;

        /// <summary>
        /// Number of screen regions. It equals the member count of PartType, the entries in
        /// mMainPartArray and the children collected in OnStart, which the loops write as a literal
        /// 9.
        /// </summary>
        private const int PARTSIZE = 9;

        /// <summary>
        /// Member order matches both mMainPartArray and the child order in OnStart, so casting a
        /// member to int gives the index into either collection. For example, RightMid is 7.
        /// Reordering any one of the three breaks ShowMainPartByPartType and GetPartInfo.
        /// </summary>
        public enum PartType
        {

            LeftTop,

            LeftMid,

            LeftBottom,

            MidTop,

            MidMid,

            MidBottom,

            RightTop,

            RightMid,

            RightBottom
        }

        /// <summary>
        /// Slot i must hold the part for PartType i. The forwarding methods hard-code slots: 1
        /// LeftMid, 2 LeftBottom, 3 MidTop, 4 MidMid, 6 RightTop, 7 RightMid and 8 RightBottom.
        /// Each part object is created with the panel, before OnStart attaches it to a transform.
        /// </summary>
        private BaseMainPart[] mMainPartArray = new BaseMainPart[]
        {
            new LeftTopMainPart(),

            new LeftMidMainPart(),

            new LeftBottomMainPart(),

            new MidTopMainPart(),

            new MidMidMainPart(),

            new MidBottomMainPart(),

            new RightTopMainPart(),

            new RightMidMainPart(),

            new RightBottomMainPart()
        };

        /// <summary>
        /// Parent transforms for the nine parts, filled in PartType order by OnStart and later
        /// cleared to null entries by OnDestroy. The list keeps its count of 9 after that.
        /// </summary>
        private List<Transform> mPartFatherList = new List<Transform>(9);

        public MainPanel() : base("MainPanel", true)
        {
            OnImmediatelyDestroy = false;
        }

        /// <summary>
        /// Wires the panel in a fixed order. It first gathers the region transforms, then starts
        /// each part on its transform with the shared Canvas, then subscribes the relay handlers,
        /// and last starts the guide timer. Listeners are added only after every part's OnStart has
        /// been attempted, so any events a part raises during its own start are not relayed.
        /// </summary>
        public override void OnStart()
        {
            // Clearing first keeps the list at exactly nine entries if OnStart runs again. Without
            // it the entries would grow to 18, and the count check below would skip all listener
            // wiring.
            mPartFatherList.Clear();
            mPartFatherList.Add(GetChild("LeftTopPart").transform);
            mPartFatherList.Add(GetChild("LeftMidPart").transform);
            mPartFatherList.Add(GetChild("LeftBottomPart").transform);
            mPartFatherList.Add(GetChild("MidTopPart").transform);
            mPartFatherList.Add(GetChild("MidMidPart").transform);
            mPartFatherList.Add(GetChild("MidBottomPart").transform);
            mPartFatherList.Add(GetChild("RightTopPart").transform);
            mPartFatherList.Add(GetChild("RightMidPart").transform);
            mPartFatherList.Add(GetChild("RightBottomPart").transform);
            // The nine Add calls always leave the count at 9 when they all succeed. This check
            // only guards the loop and the fixed slot indices below against the two collections
            // differing in size.
            if (mPartFatherList.Count == 9 && mMainPartArray.Length == 9)
            {
                for (int i = 0; i < 9; i++)
                {
                    // A part whose OnStart throws is logged with its stack trace and skipped, so
                    // the remaining parts still start. Its event listeners below are registered
                    // anyway.
                    try
                    {
                        mMainPartArray[i].OnStart(mPartFatherList[i], Canvas);
                    }
                    catch (System.Exception e)
                    {
                        Civilization.Launch.Helpers.LogHelper.LogError("MainPanel::OnStart ", e.StackTrace);
                    }
                }
                // Routing table of part slot to event id. Slot 1 raises march selection, slot 2
                // city jumps and chat, slot 3 land info, slot 6 the top-right buttons, and slots 7
                // and 8 the activity and menu buttons. OnDestroy removes these with the same slot,
                // id and handler triples.
                mMainPartArray[1].AddEventListener(SELECT_MARCH_HANDLE, OnSelectedMarch);
                mMainPartArray[2].AddEventListener(GOTO_CITY_POS, OnSelectCity);
                mMainPartArray[2].AddEventListener(CLICK_CHAT, OnClickChat);
                mMainPartArray[6].AddEventListener(CLICK_MIP_MAP, OnClickMipMap);
                mMainPartArray[6].AddEventListener(CLICK_Trend, ClickTrend);
                mMainPartArray[6].AddEventListener(CLICK_ResInfo, ClickResInfo);
                mMainPartArray[6].AddEventListener(CLICK_SHOP, ClickShopHandler);
                mMainPartArray[6].AddEventListener(CLICK_SEARCH, ClickSearchBtn);
                mMainPartArray[3].AddEventListener(CLICK_LandInfo, OpenLandInfo);
                mMainPartArray[7].AddEventListener(OPEN_GM, OpenGM);
                mMainPartArray[7].AddEventListener(RETREAT_MARCH, RetreatMarch);
                mMainPartArray[7].AddEventListener(CLICK_ACTIVITY, ClickActivity);
                mMainPartArray[7].AddEventListener(CLICK_LOGIN_ACTIVITY, ClickLoginActivity);
                mMainPartArray[7].AddEventListener(CLICK_AMERICA_TREASURE, OnClickAmericaTreasure);
                mMainPartArray[7].AddEventListener(CLICK_OCEANIA_TREASURE, OnClickOceaniaTreasure);
                mMainPartArray[7].AddEventListener(CLICK_ARMY_CNT_ACTIVITY, ClickArmyCntActivity);
                mMainPartArray[7].AddEventListener(CLICK_SENEVNLOGIN, ClickSenevnLogin);
                mMainPartArray[7].AddEventListener(CLICK_OTHERTASK, ClickOtherTask);
                mMainPartArray[7].AddEventListener(CLICK_WELFARE, ClickWelfare);
                mMainPartArray[7].AddEventListener(CLICK_ALLIANCEACTIVITY, ClickAllianceActivity);
                mMainPartArray[7].AddEventListener(CLICK_GROWTHBUTTON, ClickGrowthBtn);
                mMainPartArray[7].AddEventListener(CLICK_RUINS_BATTLE, ClickRuinsBattle);
                mMainPartArray[7].AddEventListener(CLICK_FACEBOOK, ClickFaceBook);
                mMainPartArray[7].AddEventListener(CLICK_BINDPHONE, ClickBindPhone);
                mMainPartArray[7].AddEventListener(CLICK_Blue_Diamond, ClickBlueDiamond);
                mMainPartArray[7].AddEventListener(CLICK_QQ_Welfare, ClickQQWelfare);
                mMainPartArray[7].AddEventListener(CLICK_INTRADUCTION, ClickIntraduction);
                mMainPartArray[8].AddEventListener(CLICK_MAIL, ClickMail);
                mMainPartArray[8].AddEventListener(CLICK_BAG, ClickBag);
                mMainPartArray[8].AddEventListener(CLICK_INNER_BAG, OnClickInnerBag);
                mMainPartArray[8].AddEventListener(CLICK_TASK, ClickTask);
                mMainPartArray[8].AddEventListener(CLICK_ALLIANCE, ClickAlliance);
                mMainPartArray[8].AddEventListener(CLICK_CITY, ClickMainCity);
                mMainPartArray[8].AddEventListener(CLICK_REPORT, ClickReport);
                mMainPartArray[8].AddEventListener(CLICK_ARMY, ClickArmy);
                mMainPartArray[8].AddEventListener(CLICK_INNER_GM, ClickGM);
                mMainPartArray[8].AddEventListener(CLICK_INNER_CITY, ClickInnerCity);
                mMainPartArray[8].AddEventListener(CLICK_RANK, ClickRank);
                mMainPartArray[8].AddEventListener(CLICK_ARENA, ClickArena);
            }
            // The service is fetched once here and captured by the timer callback. If it is null,
            // every tick does nothing and the timer keeps running until OnDestroy destroys it by
            // name.
            GuideDataService guide = API.DataService.Get<GuideDataService>();
            // Polls every 0.1 under a fixed name. The same name is used to stop it once the guide
            // condition holds and again in OnDestroy, so a second MainPanel started alongside
            // would share that timer name.
            Helper.Timer.CreateRepeatTimer("MainPanelGuideDataService", 0.1f, (VarStore var) =>
            {
                if (guide != null)
                {
                    MainPanel mainPanel;
                    // Acts on whichever MainPanel the GUI helper reports as shown, not on this
                    // instance. While no MainPanel is shown, the tick neither toggles anything nor
                    // stops.
                    if (Helper.GUI.TryGetShowPanel(out mainPanel))
                    {
                        // Right-middle region becomes visible once no guide is active, or while
                        // the role's GuideID is 29. Any other active guide keeps it hidden.
                        if (!guide.HasGuide() || API.Role.GuideID == 29)
                        {
                            mainPanel.ShowRightMidPart(true);
                            // Destroying the timer here means the region is forced visible only
                            // once. Later guide changes no longer hide it through this path.
                            Helper.Timer.DestroyTimer("MainPanelGuideDataService");
                        }
                        else
                        {
                            // Hidden on every tick while the guide condition fails, which
                            // overrides any other attempt to activate slot 7's transform during
                            // that time.
                            mainPanel.ShowRightMidPart(false);
                        }
                    }
                }
            }, null);
        }

        /// <summary>
        /// Relay pattern shared by most click handlers below. The incoming part event is dropped
        /// and a new BubbleEvent with the same id and no data is dispatched from the panel.
        /// Listeners of these ids therefore never receive payload from the button.
        /// </summary>
        private void ClickShopHandler(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_SHOP, null);
            DispatchEvent(clickEvent);
        }

        private void ClickRank(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_RANK, null);
            DispatchEvent(clickEvent);
        }

        private void ClickArena(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ARENA, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Relays CLICK_SENEVNLOGIN from the right-middle part, with no data attached.
        /// </summary>
        private void ClickSenevnLogin(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_SENEVNLOGIN, null);
            DispatchEvent(clickEvent);
        }

        private void ClickOtherTask(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_OTHERTASK, null);
            DispatchEvent(clickEvent);
        }

        private void ClickBindPhone(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_BINDPHONE, null);
            DispatchEvent(clickEvent);
        }

        private void ClickBlueDiamond(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_Blue_Diamond, null);
            DispatchEvent(clickEvent);
        }

        private void ClickQQWelfare(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_QQ_Welfare, null);
            DispatchEvent(clickEvent);
        }

        private void ClickIntraduction(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_INTRADUCTION, null);
            DispatchEvent(clickEvent);
        }

        private void ClickWelfare(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_WELFARE, null);
            DispatchEvent(clickEvent);
        }

        private void ClickAllianceActivity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ALLIANCEACTIVITY, null);
            DispatchEvent(clickEvent);
        }


        /// <summary>
        /// Relays CLICK_GROWTHBUTTON from the right-middle part, with no data attached.
        /// </summary>
        private void ClickGrowthBtn(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_GROWTHBUTTON, null);
            DispatchEvent(clickEvent);
        }

        private void ClickRuinsBattle(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_RUINS_BATTLE, null);
            DispatchEvent(clickEvent);
        }

        private void ClickFaceBook(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_FACEBOOK, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Registered on the right-bottom part; it relays CLICK_ARMY with no data.
        /// </summary>
        private void ClickArmy(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ARMY, null);
            DispatchEvent(clickEvent);
        }

        private void ClickTrend(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_Trend, null);
            DispatchEvent(clickEvent);
        }

        private void ClickResInfo(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ResInfo, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Picks the CanvasScaler reference resolution from the screen's aspect ratio and platform,
        /// then forces the scaler to apply it at once. Phone layout is used when the setting forces
        /// it or LaunchInfo.bWin is false; otherwise the 1600x900 reference applies regardless of
        /// aspect.
        /// </summary>
        public void UpdateScreenResolution()
        {
            // Both dimensions are cast to float so the ratio keeps its fraction. Integer division
            // would turn 1920/1080 into 1 and wrongly select the narrower branch less often.
            float num = (float)Screen.width / (float)Screen.height;
            if (API.Setting.ForceMainPanelToPhoneMode || !LaunchInfo.bWin)
            {
                // Worked cases: 1920x1080 gives about 1.78, below 2, so 1408x792 is used.
                // 2340x1080 gives about 2.17, so 1280x720 is used. A ratio of exactly 2 also takes
                // the 1280x720 branch.
                if (num < 2f)
                {
                    this.mCanvasScaler.referenceResolution = new Vector2(1408f, 792f);
                }
                else
                {
                    this.mCanvasScaler.referenceResolution = new Vector2(1280f, 720f);
                }
                this.mCanvasScaler.ForceScale();
            }
            else
            {
                // Non-phone path used when bWin is true and phone mode is not forced. The
                // reference is fixed at 1600x900.
                this.mCanvasScaler.referenceResolution = new Vector2(1600f, 900f);
                this.mCanvasScaler.ForceScale();
            }
        }

        /// <summary>
        /// Recomputes the scaling on every show, so a resolution or setting change since the last
        /// show takes effect. It then shows all parts, refreshes the guild attack indicator and
        /// announces MainPanelIsShow through the event API.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            UpdateScreenResolution();
            bool flag = false;
            // Optional flag read from the first slot of varStore after rewinding its Position to
            // 0. A null store leaves the flag false.
            if (varStore != null)
            {
                varStore.Position = 0;
                flag = varStore.GetBool();
            }

            int num = 0;

            while (num < 9)
            {

                // Parts receive the inverse of the flag. With no varStore every part gets true,
                // while a store holding true makes every part show with false.
                this.mMainPartArray[num].OnShow(!flag);

                num++;
            }

            // Pushes the role's current GuildAttacted value into the right-bottom part on each
            // show, so the indicator is correct even if it changed while the panel was hidden.
            this.OnGuildAttacted(API.Role.GuildAttacted);

            // Sent after the parts are shown and updated, so receivers see the HUD already in its
            // shown state.
            API.Event.Send(EventDefine.MainPanelIsShow, null);

        }

        /// <summary>
        /// Parts are hidden before base.OnHide runs. This mirrors OnShow, where base.OnShow runs
        /// first.
        /// </summary>
        public override void OnHide()
        {
            for (int i = 0; i < 9; i++)
            {
                this.mMainPartArray[i].OnHide();
            }
            base.OnHide();
        }

        /// <summary>
        /// Activates only the region whose index equals the enum value and deactivates the other
        /// eight. For example, MidMid (4) leaves only the fifth child active. Restore all regions
        /// with ShowMainPart.
        /// </summary>
        public void ShowMainPartByPartType(MainPanel.PartType partType)
        {
            for (int i = 0; i < mPartFatherList.Count; i++)
            {
                if (i != (int)partType)
                    mPartFatherList[i].gameObject.SetActive(false);
                else
                    mPartFatherList[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Only index 7, the RightMid region, is toggled; the other regions are untouched. If the
        /// list holds fewer than eight entries, nothing changes. The guide timer drives this, so a
        /// call made while the guide is active is reversed on the next tick.
        /// </summary>
        public void ShowRightMidPart(bool partType)
        {

            for (int i = 0; i < mPartFatherList.Count; i++)
            {
                if (i == 7)
                    mPartFatherList[i].gameObject.SetActive(partType);
            }
        }

        /// <summary>
        /// Turns every region's parent object back on, undoing ShowMainPartByPartType. It does not
        /// call the parts' OnShow.
        /// </summary>
        public void ShowMainPart()
        {
            for (int i = 0; i < mPartFatherList.Count; i++)
            {
                mPartFatherList[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Tears down in reverse of OnStart. Listeners are removed first, then each part's
        /// OnDestroy runs, then all references are cleared, and finally the guide timer is stopped
        /// before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            mMainPartArray[1].RemoveEventListener(SELECT_MARCH_HANDLE, OnSelectedMarch);
            mMainPartArray[6].RemoveEventListener(CLICK_MIP_MAP, OnClickMipMap);
            mMainPartArray[6].RemoveEventListener(CLICK_Trend, ClickTrend);
            mMainPartArray[6].RemoveEventListener(CLICK_ResInfo, ClickResInfo);
            mMainPartArray[6].RemoveEventListener(CLICK_SHOP, ClickShopHandler);
            mMainPartArray[6].RemoveEventListener(CLICK_SEARCH, ClickSearchBtn);
            mMainPartArray[3].RemoveEventListener(CLICK_LandInfo, OpenLandInfo);
            mMainPartArray[2].RemoveEventListener(GOTO_CITY_POS, OnSelectCity);
            mMainPartArray[7].RemoveEventListener(OPEN_GM, OpenGM);
            mMainPartArray[7].RemoveEventListener(RETREAT_MARCH, RetreatMarch);
            mMainPartArray[7].RemoveEventListener(CLICK_ACTIVITY, ClickActivity);
            mMainPartArray[7].RemoveEventListener(CLICK_LOGIN_ACTIVITY, ClickLoginActivity);
            mMainPartArray[7].RemoveEventListener(CLICK_AMERICA_TREASURE, OnClickAmericaTreasure);
            mMainPartArray[7].RemoveEventListener(CLICK_OCEANIA_TREASURE, OnClickOceaniaTreasure);
            mMainPartArray[7].RemoveEventListener(CLICK_ARMY_CNT_ACTIVITY, ClickArmyCntActivity);
            mMainPartArray[7].RemoveEventListener(CLICK_SENEVNLOGIN, ClickSenevnLogin);
            mMainPartArray[7].RemoveEventListener(CLICK_OTHERTASK, ClickOtherTask);
            mMainPartArray[7].RemoveEventListener(CLICK_BINDPHONE, ClickBindPhone);
            mMainPartArray[7].RemoveEventListener(CLICK_WELFARE, ClickWelfare);
            mMainPartArray[7].RemoveEventListener(CLICK_ALLIANCEACTIVITY, ClickAllianceActivity);
            mMainPartArray[7].RemoveEventListener(CLICK_GROWTHBUTTON, ClickGrowthBtn);
            mMainPartArray[7].RemoveEventListener(CLICK_RUINS_BATTLE, ClickRuinsBattle);
            mMainPartArray[7].RemoveEventListener(CLICK_FACEBOOK, ClickFaceBook);
            mMainPartArray[7].RemoveEventListener(CLICK_Blue_Diamond, ClickBlueDiamond);
            mMainPartArray[7].RemoveEventListener(CLICK_QQ_Welfare, ClickQQWelfare);
            mMainPartArray[7].RemoveEventListener(CLICK_INTRADUCTION, ClickIntraduction);
            mMainPartArray[8].RemoveEventListener(CLICK_MAIL, ClickMail);
            mMainPartArray[8].RemoveEventListener(CLICK_BAG, ClickBag);
            mMainPartArray[8].RemoveEventListener(CLICK_INNER_BAG, OnClickInnerBag);
            mMainPartArray[8].RemoveEventListener(CLICK_TASK, ClickTask);
            mMainPartArray[8].RemoveEventListener(CLICK_ALLIANCE, ClickAlliance);
            mMainPartArray[8].RemoveEventListener(CLICK_CITY, ClickMainCity);
            mMainPartArray[8].RemoveEventListener(CLICK_REPORT, ClickReport);
            mMainPartArray[8].RemoveEventListener(CLICK_INNER_GM, ClickGM);
            mMainPartArray[8].RemoveEventListener(CLICK_INNER_CITY, ClickInnerCity);
            mMainPartArray[8].RemoveEventListener(CLICK_ARMY, ClickArmy);
            mMainPartArray[8].RemoveEventListener(CLICK_RANK, ClickRank);
            mMainPartArray[8].RemoveEventListener(CLICK_ARENA, ClickArena);
            // Each part gets its own teardown before its slot is nulled, while the array still
            // holds it.
            for (int i = 0; i < 9; i++)
            {
                mMainPartArray[i].OnDestroy();
            }
            // After this every slot is null. The forwarding methods use the as cast, so they then
            // do nothing. GetPartInfo returns null, and the OnShow and OnHide loops would throw.
            for (int j = 0; j < 9; j++)
            {
                this.mMainPartArray[j] = null;
            }
            // Entries become null, but the list keeps its count of 9. Any later ShowMainPart,
            // ShowMainPartByPartType or ShowRightMidPart call would therefore throw on gameObject
            // access.
            for (int k = 0; k < 9; k++)
            {
                this.mPartFatherList[k] = null;
            }
            // Stops the guide timer by name in case the guide condition was never met and it is
            // still polling.
            Helper.Timer.DestroyTimer("MainPanelGuideDataService");
            base.OnDestroy();
        }

        /// <summary>
        /// Handles an army cell picked in the left-middle list. It re-dispatches
        /// SELECT_MARCH_HANDLE with the cell, then makes the right-middle part show retreat info
        /// for it. If the cell is an ArmyPosCellData whose Source is highlighted, it also
        /// dispatches QUERY_FIGHT with the same cell, after the selection event.
        /// </summary>
        private void OnSelectedMarch(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                // The cell is expected as the object in slot 0 of the event's VarStore. Any other
                // type, or a null object, ends the handler with nothing dispatched.
                MainLeftArmyCellData mainLeftArmyCellData = bubbleEvent.data.GetObject(0) as MainLeftArmyCellData;
                if (mainLeftArmyCellData != null)
                {
                    // A fresh VarStore is built rather than reusing the incoming one, so panel
                    // listeners receive only the cell in slot 0.
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(mainLeftArmyCellData);
                    BubbleEvent selectMarchEvent = new BubbleEvent(SELECT_MARCH_HANDLE, varStore);
                    DispatchEvent(selectMarchEvent);
                    RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
                    if (null != rightMidMainPart)
                    {
                        rightMidMainPart.ShowRetreatInfoByOnClickArmy(mainLeftArmyCellData);
                    }
                    // Only position cells carry a Source with a highlight flag. Other
                    // MainLeftArmyCellData subtypes stop after the selection and retreat info
                    // steps.
                    if (mainLeftArmyCellData is ArmyPosCellData)
                    {
                        ArmyPosCellData cellData = (ArmyPosCellData)mainLeftArmyCellData;
                        if (cellData.Source.bHighlight)
                        {
                            // A second store is created for the fight query, holding the same cell
                            // object.
                            VarStore var = VarStore.CreateVarStore();
                            var.AddObject(mainLeftArmyCellData);
                            BubbleEvent queryFightEvent = new BubbleEvent(MainPanel.QUERY_FIGHT, var);
                            DispatchEvent(queryFightEvent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwarding pattern shared by the public methods below. Each casts its fixed slot with as
        /// and does nothing when the slot is null, which it is after OnDestroy, or when the slot
        /// holds a different part type. A null army is passed through to the part unchanged.
        /// </summary>
        public void UpdateLeftArmyGrid(ArmyInfo army = null)
        {
            LeftMidMainPart leftMidMainPart = mMainPartArray[1] as LeftMidMainPart;
            if (null != leftMidMainPart)
            {
                leftMidMainPart.UpdateLeftArmyGrid(army);
            }
        }

        public void UpdateArmyDeviation()
        {
            LeftMidMainPart leftMidMainPart = mMainPartArray[1] as LeftMidMainPart;
            if (null != leftMidMainPart)
            {
                leftMidMainPart.UpdateArmyDeviation();
            }
        }

        public void UpdateDiscordFaceBookBtn()
        {
            RightMidMainPart rightMidPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidPart)
            {
                rightMidPart.UpdateDiscordFaceBookBtn();
            }
        }

        /// <summary>
        /// Passes the march, possibly null, to the left-middle part for removal from the army grid.
        /// </summary>
        public void DeleteLeftArmyGrid(MarchInfo army = null)
        {
            LeftMidMainPart leftMidMainPart = mMainPartArray[1] as LeftMidMainPart;
            if (null != leftMidMainPart)
            {
                leftMidMainPart.DeleteLeftArmyGrid(army);
            }
        }

        /// <summary>
        /// Also called by OnShow with the role's current value. The right-bottom part decides how
        /// to display the number.
        /// </summary>
        public void OnGuildAttacted(int guildAttacted)
        {
            RightBottomMainPart rightBottomMainPart = mMainPartArray[8] as RightBottomMainPart;
            if (null != rightBottomMainPart)
            {
                rightBottomMainPart.OnGuildAttacted(guildAttacted);
            }
        }

        /// <summary>
        /// Unlike the other relays, this one re-dispatches the very event object received from the
        /// left-bottom part, payload included, instead of building a new event.
        /// </summary>
        private void OnClickChat(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Relays the minimap click from the right-top part, with no data attached.
        /// </summary>
        private void OnClickMipMap(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_MIP_MAP, null);
            DispatchEvent(clickEvent);
        }

        private void ClickSearchBtn(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_SEARCH, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Wraps the incoming VarStore itself as slot 0 of a new VarStore. GOTO_CITY_POS listeners
        /// therefore get a nested store and must unwrap it. A missing or data-less event dispatches
        /// nothing.
        /// </summary>
        private void OnSelectCity(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(bubbleEvent.data);
                BubbleEvent gotoCityEvent = new BubbleEvent(MainPanel.GOTO_CITY_POS, varStore);
                DispatchEvent(gotoCityEvent);
            }
        }

        /// <summary>
        /// Both task entries go to the left-bottom part together; this method does not check either
        /// for null.
        /// </summary>
        public void OnShowTask(Civilization.GameLogic.Xml.Serializer.TaskMainInfo info1, Civilization.GameLogic.Xml.Serializer.TaskMainInfo info2)
        {
            LeftBottomMainPart leftBottomMainPart = mMainPartArray[2] as LeftBottomMainPart;
            if (null != leftBottomMainPart)
            {
                leftBottomMainPart.ShowTask(info1, info2);
            }
        }

        public void OnHideFightArmy()
        {
            LeftBottomMainPart leftBottomMainPart = mMainPartArray[2] as LeftBottomMainPart;
            if (null != leftBottomMainPart)
            {
                leftBottomMainPart.HideFightArmyTip();
            }
        }

        /// <summary>
        /// Passes the fight list to the left-bottom part's army tip as is. An empty or null list is
        /// left to the part to handle.
        /// </summary>
        public void OnFightNotice(List<FightArmyItemData> list)
        {
            LeftBottomMainPart leftBottomMainPart = mMainPartArray[2] as LeftBottomMainPart;
            if (null != leftBottomMainPart)
            {
                leftBottomMainPart.SetArmyTip(list);
            }
        }

        public void ShowTileCount()
        {
            MidTopMainPart midTopMainPart = mMainPartArray[3] as MidTopMainPart;
            if (null != midTopMainPart)
            {
                midTopMainPart.ShowTileCount();
            }
        }

        /// <summary>
        /// Passes the four counters through unchanged to the top-middle part.
        /// </summary>
        public void SetCityCount(int count, int countMax, int ExtraCount, int ExtraMax)
        {
            MidTopMainPart midTopMainPart = mMainPartArray[3] as MidTopMainPart;
            if (null != midTopMainPart)
            {
                midTopMainPart.SetCityCount(count, countMax, ExtraCount, ExtraMax);
            }
        }

        private void OpenLandInfo(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_LandInfo, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Alert flag for the middle-middle part's attack effect.
        /// </summary>
        public void ShowAttackEffect(bool alertFlag)
        {
            MidMidMainPart midMidMainPart = mMainPartArray[4] as MidMidMainPart;
            if (null != midMidMainPart)
            {
                midMidMainPart.ShowAttackEffect(alertFlag);
            }
        }

        public void ShowChangeCity(bool bFlag)
        {
            MidMidMainPart midMidMainPart = mMainPartArray[4] as MidMidMainPart;
            if (null != midMidMainPart)
            {
                midMidMainPart.ShowChangeCity(bFlag);
            }
        }

        public void SetResourceInfo(ResourceInfo info)
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.SetResourceInfo(info);
            }
        }

        public void SetCapital(CapitalData data)
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.SetCapital(data);
            }
        }

        /// <summary>
        /// After updating the right-top part, this calls base.OnShow(null) directly rather than
        /// this class's OnShow. The base show logic runs, but the resolution update, the part
        /// OnShow calls and the MainPanelIsShow event do not.
        /// </summary>
        public void SetMapRegionState(RegionState info)
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.SetMapRegionState(info);
            }
            base.OnShow(null);
        }

        /// <summary>
        /// Same sequence as SetMapRegionState, with the right-top part refreshing all region states
        /// instead of one.
        /// </summary>
        public void SetMapRegionStates()
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.SetMapRegionStates();
            }
            base.OnShow(null);
        }

        public void UpdateMiniMap(int dataX, int dataY)
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.UpdateMiniMap(dataX, dataY);
            }
        }

        /// <summary>
        /// Overload with no position, for a full minimap redraw. The two-argument version below
        /// passes a position to the same part method.
        /// </summary>
        public void ForcedUpdateMiniMap()
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.ForcedUpdateMap();
            }
        }

        public void ForcedUpdateMiniMap(int posX, int posY)
        {
            RightTopMainPart rightTopMainPart = mMainPartArray[6] as RightTopMainPart;
            if (null != rightTopMainPart)
            {
                rightTopMainPart.ForcedUpdateMap(posX, posY);
            }
        }

        private void OpenGM(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.OPEN_GM, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Passes the part's data through unchanged under RETREAT_MARCH. An event without data is
        /// dropped, so listeners always receive a non-null store.
        /// </summary>
        private void RetreatMarch(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                BubbleEvent retreatEvent = new BubbleEvent(MainPanel.RETREAT_MARCH, bubbleEvent.data);
                DispatchEvent(retreatEvent);
            }
        }

        /// <summary>
        /// Coordinate overload; the MarchInfo overload below reaches the same right-middle part by
        /// march instead of by position.
        /// </summary>
        public void ShowRetreatInfo(int nDatax, int nDatay)
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.ShowRetreatInfo(nDatax, nDatay);
            }
        }

        public void ShowRetreatInfo(MarchInfo armyInfo)
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.ShowRetreatInfo(armyInfo);
            }
        }

        /// <summary>
        /// Updates two regions for one army change. The right-middle retreat controls are refreshed
        /// first, then the same army is passed to the left-middle grid, matching
        /// UpdateLeftArmyGrid.
        /// </summary>
        public void UpdateRereatHandler(ArmyInfo army)
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.UpdateRereatHandler(army);
            }
            LeftMidMainPart leftMidMainPart = mMainPartArray[1] as LeftMidMainPart;
            if (null != leftMidMainPart)
            {
                leftMidMainPart.UpdateLeftArmyGrid(army);
            }
        }

        public void HideArmyInfo()
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.HideArmyInfo();
            }
        }

        /// <summary>
        /// Visibility of the GM button lives in the right-middle part. This only forwards the flag.
        /// </summary>
        public void SetGmButtonActive(bool active)
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.SetGmButtonActive(active);
            }
        }

        public void SetQQButtonActive(bool active)
        {
            RightMidMainPart rightMidMainPart = mMainPartArray[7] as RightMidMainPart;
            if (null != rightMidMainPart)
            {
                rightMidMainPart.SetQQButtonActive(active);
            }
        }

        private void ClickActivity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ACTIVITY, null);
            DispatchEvent(clickEvent);
        }

        private void ClickLoginActivity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_LOGIN_ACTIVITY, null);
            DispatchEvent(clickEvent);
        }

        private void OnClickAmericaTreasure(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_AMERICA_TREASURE, null);
            DispatchEvent(clickEvent);
        }

        private void OnClickOceaniaTreasure(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_OCEANIA_TREASURE, null);
            DispatchEvent(clickEvent);
        }

        private void ClickArmyCntActivity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ARMY_CNT_ACTIVITY, null);
            DispatchEvent(clickEvent);
        }

        private void ClickMail(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_MAIL, null);
            DispatchEvent(clickEvent);
        }

        private void ClickBag(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_BAG, null);
            DispatchEvent(clickEvent);
        }

        private void OnClickInnerBag(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_INNER_BAG, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Unlike the other menu relays, this forwards the original event's data under CLICK_TASK.
        /// A null event, or one that is not a BubbleEvent, dispatches nothing.
        /// </summary>
        private void ClickTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent bubbleEvent = bEvent as BubbleEvent;
                if (bubbleEvent != null)
                {
                    BubbleEvent taskEvent = new BubbleEvent(MainPanel.CLICK_TASK, bubbleEvent.data);
                    DispatchEvent(taskEvent);
                }
            }
        }

        private void ClickAlliance(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_ALLIANCE, null);
            DispatchEvent(clickEvent);
        }

        private void ClickMainCity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_CITY, null);
            DispatchEvent(clickEvent);
        }

        private void ClickReport(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_REPORT, null);
            DispatchEvent(clickEvent);
        }

        private void ClickGM(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_INNER_GM, null);
            DispatchEvent(clickEvent);
        }

        private void ClickInnerCity(BubbleEventBase bEvent)
        {
            BubbleEvent clickEvent = new BubbleEvent(MainPanel.CLICK_INNER_CITY, null);
            DispatchEvent(clickEvent);
        }

        /// <summary>
        /// Shows a battle report tip on the right-bottom part only when all three conditions hold.
        /// The unit must be non-null, the battle report panel's UI state must not be running, and
        /// the current scene must not be the fight scene. Otherwise the report is ignored here,
        /// with nothing queued.
        /// </summary>
        public void ResolveReport(BattleReportUnit unitData)
        {
            if (unitData != null)
            {
                if (!API.UIService.StateRunning<BattleReportPanelService>())
                {
                    if (SceneManager.SceneType.FightScene != API.Scene.CurSceneType)
                    {
                        RightBottomMainPart rightBottomMainPart = mMainPartArray[8] as RightBottomMainPart;
                        if (null != rightBottomMainPart)
                        {
                            rightBottomMainPart.ShowReportTip(unitData);
                        }
                    }
                }
            }
        }

        public void OnRedTipper(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;

            int type = varStore.GetInt(0);

            int value = varStore.GetInt(1);
        }

        /// <summary>
        /// Direct slot lookup by enum index with no type check. The result is null after OnDestroy.
        /// </summary>
        public BaseMainPart GetPartInfo(MainPanel.PartType type)
        {
            return mMainPartArray[(int)type];
        }

        /// <summary>
        /// Toggles the whole prefab's active state without calling OnShow or OnHide on the panel or
        /// its parts, so no part lifecycle code or show event runs. It does nothing while moPrefab
        /// is null.
        /// </summary>
        public void SetShowState(bool bShow)
        {
            if (null != moPrefab)
            {
                moPrefab.SetActive(bShow);
            }
        }
    }
}
