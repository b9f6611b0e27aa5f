/*
 * Drives a dialogue-style daily affairs screen. A list of DailyAffairsItemData arrives through
 * OnShow or FreshPanel, and mDialogIndex picks the line currently on screen. Earlier lines go into
 * a history scroll list. The current NPC line, or the player's run of answer options, goes into
 * the dialog box. Clicking the dialog or the mask moves the index on and asks
 * DailyTaskPanelService to refresh. Choosing an option, from either list, re-dispatches
 * OnSelectOption carrying the option id. ScreenAdaption resizes the background, frame, NPC
 * portrait and dialog box from the screen aspect ratio, and the prosperity and stability counters
 * follow bound role properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Language;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Launch.Helpers;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel registered under the name "DailyTaskPanel". Its state is mDialogIndex plus the
    /// previous and current item, kept between refreshes so the next refresh can pick up where the
    /// last one stopped.
    /// </summary>
    public class DailyTaskPanel : FFBasePanel
    {
        /// <summary>
        /// Event id raised by this panel when an option is picked. The same id is the one it
        /// listens for on the history scroll list.
        /// </summary>
        public const int OnSelectOption = 10001;

        /// <summary>
        /// The option centred in the list and chosen.
        /// </summary>
        public enum ScrollCenterEvent
        {
            OnItemCenter = OnSelectOption,
        }


        /// <summary>
        /// Scroll list of lines already shown. It is refilled on every FreshPanel with the items
        /// before mDialogIndex.
        /// </summary>
        UnityEngine.UI.Extends.LoopVerticalScrollRect chatScrollRect;
        RawImage mMask;
        CRawImage stableImg;
        CRawImage boomImg;
        CText mStableAmount;
        CText mBoomAmount;
        CButton mProsperityBtn;
        CButton mSafeBtn;
        Button mBtnClose;
        RawImage mBGImage;
        Button mMaskBtn;

        CText mDialogContent;
        RectTransform mDialogContentTrans;
        RectTransform mFrameTrans;
        CText mNPCName;
        CText mPlayerName;
        CImage mPlayerHeadIcon;
        CRawImage mNPCRawImage;
        RectTransform mBGRectTrans;
        RectTransform mNPCImgTrans;
        RectTransform mNPCNameTrans;
        RectTransform mPlayerNameTrans;
        RectTransform mDialogTrans;
        CText mTitleTxt;

        /// <summary>
        /// Scroll list of the player's answer options, filled only while the current line belongs
        /// to the player and has not been answered.
        /// </summary>
        private LoopVerticalScrollRect mChosenScroll;
        CAutoGridLayoutGroup mChosenGridLayoutGroup;

        /// <summary>
        /// Screen width-to-height ratios used by ScreenAdaption and RefreshScrollTrans: 16/9 as the
        /// reference, 1.33 as the narrowest ratio handled, and 2.3 as the widest.
        /// </summary>
        const float MATCH_HEIGHT_RATIO = 1.77777778f;
        const float MIN_MATCH_WIDTH_RATIO = 1.33f;
        const float MAX_MATCH_WIDTH_RATIO = 2.3f;
        CButton mDialogBtn;
        /// <summary>
        /// Index into the item list of the line currently shown. Zero means no position has been
        /// chosen yet, so FreshPanel then searches for a starting point.
        /// </summary>
        int mDialogIndex = 0;

        /// <summary>
        /// The item shown before the current one, compared by background name so an unchanged
        /// background is not reloaded.
        /// </summary>
        private DailyAffairsItemData mPrevAffairsItemData;
        private DailyAffairsItemData mCurrentAffairsItemData;

        public DailyTaskPanel() : base("DailyTaskPanel", true)
        {
        }

        /// <summary>
        /// Looks up every child widget by its path under the panel and hooks up click and scroll
        /// listeners. It then subscribes to the screen-change event and the CityBoom and CityStable
        /// role properties; OnDestroy undoes these subscriptions.
        /// </summary>
        public override void OnStart()
        {
            #region 初始化 属性获取
            mBGImage = GetChild<RawImage>("BgParent/Background");
            if (mBGImage != null)
            {
                // An InnerCityStyle of 1 selects the fixed "ChineseBusiness" background; any other
                // value uses the view's configured background.
                if (API.Role.InnerCityStyle == 1)
                {//华人城
                    API.UITools.SetRawImage(mBGImage, ResourceDefine.BackgroundPath, "ChineseBusiness", "default");
                }
                else
                {
                    API.UITools.SetRawImage(mBGImage, ResourceDefine.BackgroundPath, ViewData.Background_Path);
                }

            }

            // The mask behind the frame gets the view's configured background.
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mDialogBtn = GetChild<CButton>("FF/DialogArea/Dialog/Bg");
            if (mDialogBtn != null)
            {
                mDialogBtn.onClick.AddListener(OnClickDialogBtnHandler);
            }

            mBtnClose = GetChild<Button>("FF/UIFrame/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandlerHandler);

            chatScrollRect = GetChild<LoopVerticalScrollRect>("FF/ChatScroll");
            (chatScrollRect as LoopScrollRect).SetCellClass<DailyAffairsItem>();
            // Option clicks inside the history list are caught here and re-sent from the panel by
            // OnDailyOptionItemClick.
            chatScrollRect.AddEventListener(OnSelectOption, OnDailyOptionItemClick);

            mStableAmount = GetChild<CText>("UIFrame/Safe/Text");
            mBoomAmount = GetChild<CText>("UIFrame/Prosperity/Text");

            mProsperityBtn = GetChild<CButton>("UIFrame/Prosperity/Bg");
            mProsperityBtn.onClick.AddListener(OnDesBtn);

            mSafeBtn = GetChild<CButton>("UIFrame/Safe/Bg");
            mSafeBtn.onClick.AddListener(OnDesBtn);

            stableImg = GetChild<CRawImage>("UIFrame/Safe/Icon");
            if (stableImg != null)
            {
                API.UITools.SetRawImage(stableImg, ResourceDefine.ItemIcon,
             "Safe", "default");
            }

            boomImg = GetChild<CRawImage>("UIFrame/Prosperity/Icon");
            if (boomImg != null)
            {
                API.UITools.SetRawImage(boomImg, ResourceDefine.ItemIcon,
             "Prosperity", "default");
            }


            // Clicking the mask advances the dialogue just as clicking the dialog box does.
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickMask);

            #region Dialog control
            mTitleTxt = GetChild<CText>("FF/Title/Text");

            mDialogContent = GetChild<CText>("FF/DialogArea/Dialog/content");
            mDialogContentTrans = GetChild<RectTransform>("FF/DialogArea/Dialog/content");

            mNPCName = GetChild<CText>("FF/PersonArea/NPCName/Content");
            mPlayerName = GetChild<CText>("FF/PersonArea/Player/PlayerName/Content");

            mPlayerHeadIcon = GetChild<CImage>("FF/PersonArea/Player/PlayerHead/HeadBg/Head");


            mPlayerNameTrans = GetChild<RectTransform>("FF/PersonArea/Player");
            mFrameTrans = GetChild<RectTransform>("FF");
            mNPCNameTrans = GetChild<RectTransform>("FF/PersonArea/NPCName");
            // mBGImage is fetched again from the same path as a CRawImage, so later background
            // changes in FreshPanel act on the same object.
            mBGImage = GetChild<CRawImage>("BgParent/Background");
            mBGRectTrans = GetChild<RectTransform>("BgParent");
            mNPCRawImage = GetChild<CRawImage>("FF/PersonArea/RawImage");
            mNPCImgTrans = GetChild<RectTransform>("FF/PersonArea/RawImage");
            mDialogTrans = GetChild<RectTransform>("FF/DialogArea/Dialog");
            #endregion

            #region chose
            // Each cell is a ChatChosenScrollCell, and a cell's click comes back as ON_CLICK_ITEM
            // with its cell data.
            mChosenScroll = GetChild<LoopVerticalScrollRect>("FF/DialogArea/Dialog/ChosenScroll");
            mChosenScroll.SetCellClass<ChatChosenScrollCell>();
            this.mChosenScroll.AddEventListener(ChatChosenScrollCell.ON_CLICK_ITEM, OnClickChosen);
            mChosenGridLayoutGroup = GetChild<CAutoGridLayoutGroup>("FF/DialogArea/Dialog/ChosenScroll/Content");
            #endregion

            #endregion
            // Relayout on screen changes, and redraw both counters whenever either city property
            // changes.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Role.BindProp("CityBoom", OnPropChange);
            API.Role.BindProp("CityStable", OnPropChange);

        }

        /// <summary>
        /// Takes the first int in the event data as the option id and dispatches a fresh
        /// OnSelectOption event from the panel. Events that are not UIEvents, or that carry no
        /// data, are ignored.
        /// </summary>
        void OnDailyOptionItemClick(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent bubbleEvent = bEvent as UIEvent;
                if (bubbleEvent != null)
                {
                    if (bubbleEvent.data != null && bubbleEvent.data.GetCount() > 0)
                    {
                        var id = bubbleEvent.data.GetInt(0);
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddInt(id);
                        this.DispatchEvent(new UIEvent(OnSelectOption, varStore));
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on an answer option. The cell data's Index holds the item's OptionID, as
        /// set in FreshPanel, and it is forwarded as an OnSelectOption event.
        /// </summary>
        void OnClickChosen(BubbleEventBase bEvent)
        {
            var uievent = bEvent as UIEvent;

            if (uievent.data == null || uievent.data.GetCount() == 0)
                return;

            // Data that is not a ChatChosenScrollCellData dispatches nothing.
            ChatChosenScrollCellData cellData = uievent.data.GetObject(0) as ChatChosenScrollCellData;

            if (cellData != null)
            {
                var varStore = VarStore.CreateVarStore();
                varStore.AddInt(cellData.Index);
                this.DispatchEvent(new UIEvent(OnSelectOption, varStore));
            }
        }

        /// <summary>
        /// Refreshes only when the store holds at least one entry, otherwise it just logs a
        /// warning. The base panel is shown either way, without the store.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                FreshPanel(varStore);
            }
            else
            {
                LogHelper.LogWarning("DailyTaskPanel OnShow varStore is null");
            }

            base.OnShow();
        }

        //点击对话区域进行刷新
        void OnClickDialogBtnHandler()
        {
            OnClickRefreshNextDialogue();
        }

        //点击界面黑色区域进行刷新
        void OnClickMask()
        {
            OnClickRefreshNextDialogue();
        }
        /// <summary>
        /// Moves the dialogue forward one line and has the service rebuild the panel. It does
        /// nothing unless DailyTaskPanelService is in its running state.
        /// </summary>
        void OnClickRefreshNextDialogue()
        {
            if (false == API.UIService.StateRunning<DailyTaskPanelService>())
                return;

            // The index does not move while the player's own line is current, so the player has to
            // pick an option to get past a choice.
            if (this.mCurrentAffairsItemData != null && !this.mCurrentAffairsItemData.Self)
            {
                this.mDialogIndex++;
            }
            
            var service = API.UIService.Get<DailyTaskPanelService>();
            service.FreshPanel();
        }

        /// <summary>
        /// Rebuilds the whole panel from the item list stored as object 0 of varStore. It settles
        /// mDialogIndex first, then splits the items into history (before the index), the current
        /// line, and the player's options (a run of unanswered player lines starting at the index).
        /// After that it updates the dialog box, both scroll lists, the NPC portrait and the
        /// background. The counters and the layout are refreshed even when varStore is null or
        /// empty.
        /// </summary>
        public void FreshPanel(VarStore varStore)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // A store whose first object is not a List<DailyAffairsItemData> ends the refresh
                // early, before the counters and the layout are updated.
                var data = varStore.GetObject(0) as List<DailyAffairsItemData>;
                if (data == null)
                    return;
                List<ChatChosenScrollCellData> chosenList = new List<ChatChosenScrollCellData>();
                List<DailyAffairsItemData> historyList = new List<DailyAffairsItemData>();
                 
                bool isOver = false;
                bool isChosen = false;
                if (data != null && data.Count > 0)
                {
                    //第一次直接置位，以后找到最近的没刷的置位
                    if (mDialogIndex == 0)
                    {
                        // First positioning: find the first item with bHistory false, then step
                        // back to the nearest earlier NPC line so that line is shown again.
                        // Example: bHistory [T,T,T,F] with Self [F,T,F,T] gives i=3, then j=2 is
                        // an NPC line, so the index becomes 2.
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (data[i].bHistory == false)
                            {
                                // If the first unseen item is at index 0 or 1, the dialogue starts
                                // from the top.
                                if (i <= 1)
                                {
                                    mDialogIndex = 0;
                                    break;
                                }
                                else
                                {
                                    for (int j = i - 1; j >= 0; j--)
                                    {
                                        if (!data[j].Self)
                                        {
                                            mDialogIndex = j;
                                            break;
                                        }
                                    }

                                    // When the only NPC line found is at index 0, the index stays
                                    // 0 and the search goes on to the next unseen item.
                                    if (mDialogIndex != 0)
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Later refreshes: the index jumps forward to the last item marked
                        // bHistory if that item lies after it. Otherwise it keeps its value, so
                        // the index becomes the larger of the two.
                        for (int i = data.Count - 1; i >= 0; i--)
                        {
                            if (data[i].bHistory)
                            {
                                if (mDialogIndex < i)
                                {
                                    mDialogIndex = i;
                                    break;
                                }
                            }
                        }
                    }


                    //显示历史
                    for (int i = 0; i < this.mDialogIndex && i < data.Count; i++)
                    {
                        historyList.Add(data[i]);
                    }

                    // The history list above was built before this clamp, so once the index passes
                    // the end it holds every item. The last item becomes current and isOver hides
                    // the dialog box.
                    if (mDialogIndex > data.Count - 1)
                    {
                        mDialogIndex = data.Count - 1;
                        isOver = true;
                    }

                    // An unanswered player line turns the dialog box into an option picker, and
                    // the dialog text is left empty.
                    if (data[mDialogIndex].Self && !data[mDialogIndex].bHistory)
                    {
                        isChosen = true;
                        // Collects consecutive unanswered player lines. Example: from index 4 with
                        // Self [T,T,F], items 4 and 5 become options and item 6 stops the run.
                        for (int i = mDialogIndex; i < data.Count; i++)
                        {
                            if (data[i].Self == false || data[i].bHistory == true)
                                break;

                            chosenList.Add(new ChatChosenScrollCellData()
                            {
                                Content = data[i].Context,
                                Index = data[i].OptionID
                            });
                        }
                    }
                    else
                    {
                        isChosen = false;
                    }
                    
                    // prev and current are shifted even when the index did not change, so prev can
                    // equal current.
                    mPrevAffairsItemData = mCurrentAffairsItemData;
                    mCurrentAffairsItemData = data[mDialogIndex];
                    // Once the dialogue is over, the dialog box and both name tags are hidden.
                    if (isOver)
                    {
                        mDialogTrans.gameObject.SetActive(false);
                        mNPCNameTrans.gameObject.SetActive(false);
                        mPlayerNameTrans.gameObject.SetActive(false);
                    }
                    else if (isChosen)
                    {
                        // Player's turn: the player's name tag and portrait are shown.
                        mNPCNameTrans.gameObject.SetActive(false);
                        mPlayerNameTrans.gameObject.SetActive(true);
                        mPlayerName.text = API.Role.Name;
                        API.UITools.SetPortrait(mPlayerHeadIcon, API.Role.RoleIconID);

                        // A right offset of 720 keeps the text clear of the options area.
                        mDialogContentTrans.offsetMax = new Vector2(-720, -10);
                        mDialogContentTrans.offsetMin = new Vector2(100, 10);
                    }
                    else
                    {
                        // NPC turn: the NPC name is shown as localized text, and the text area
                        // spans almost the full box width.
                        mNPCNameTrans.gameObject.SetActive(true);
                        mPlayerNameTrans.gameObject.SetActive(false);
                        mNPCName.text = API.Text.GetStringPlus(data[mDialogIndex].Name);
                        mDialogContentTrans.offsetMax = new Vector2(-100, -10);
                        mDialogContentTrans.offsetMin = new Vector2(100, 10);
                    }

                    string context = string.Empty;
                    // Localized text is used for every line except an unanswered player line.
                    if (data[mDialogIndex].Self && !data[mDialogIndex].bHistory)
                    {
                        context = string.Empty;
                    }
                    else
                    {
                        context = API.Text.GetStringPlus(data[mDialogIndex].Context);
                    }
                    mDialogContent.text = context;

                    // Arabic and Persian switch the dialog text to right alignment.
                    if (Language.LanguageVersion == Language.LanguageType.Arab || Language.LanguageVersion == Language.LanguageType.Persian)
                    {
                        mDialogContent.alignment = TextAnchor.MiddleRight;
                    }
                }

                if (chatScrollRect!= null)
                {
                    // History is refilled from the end so the newest line is the one on view.
                    chatScrollRect.ClearCells();
                    chatScrollRect.SetObjectsToFill(new System.Collections.ArrayList(historyList));
                    chatScrollRect.RefillCellsFromEnd(0);
                }
                 
                if (mChosenScroll != null && mChosenGridLayoutGroup != null)
                {
                    // Options are rebuilt, then the scroll width and column count are set to match
                    // the option count.
                    mChosenScroll.ClearCells();
                    mChosenScroll.SetObjectsToFill(new System.Collections.ArrayList(chosenList));
                    mChosenScroll.RefreshCells();
                    RefreshScrollTrans();
                }

                // The portrait named after the current item is loaded only for NPC lines. Its
                // callback reruns the layout, since the image size drives ScreenAdaption.
                if (mNPCRawImage != null && mCurrentAffairsItemData != null && !mCurrentAffairsItemData.Self)
                {
                    API.UITools.SetRawImage(mNPCRawImage, 
                        ResourceDefine.CDialoguePanel_Model_Path, mCurrentAffairsItemData.Name, "default", true, OnLoadNPCImageReturn);
                }


                if (mBGImage != null)
                {
                    // A background equal to the previous item's is kept as it is. Otherwise the
                    // current item's background is used, and failing that, the first non-empty
                    // background in the list.
                    if (mPrevAffairsItemData != null && mCurrentAffairsItemData!= null && 
                        mPrevAffairsItemData.BackGround == mCurrentAffairsItemData.BackGround)
                    {
                        //跟随上一个背景
                    }
                    else if (mCurrentAffairsItemData != null && !string.IsNullOrEmpty(mCurrentAffairsItemData.BackGround))
                    {
                        API.UITools.SetRawImage(mBGImage, ResourceDefine.CDialoguePanel_Model_Path,
                            mCurrentAffairsItemData.BackGround, "default");
                    }
                    else
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(data[i].BackGround))
                            {
                                API.UITools.SetRawImage(mBGImage, ResourceDefine.CDialoguePanel_Model_Path,
                                    data[i].BackGround, "default");
                                break;
                            }
                        }
                    }
                }
            }

            // Runs even when varStore was empty, so the counters and the layout are always brought
            // up to date.
            OnPropChange();
            ScreenAdaption();
        }

        /// <summary>
        /// Load callback for the NPC portrait. It reads the image name, bundle name and image from
        /// the callback store, starting at position 0, then lays the panel out again now that the
        /// image is in place.
        /// </summary>
        private void OnLoadNPCImageReturn(bool isLoad, VarStore varStore)
        {
            varStore.Position = 0;
            string imageName = varStore.GetString();
            string abName = varStore.GetString();
            RawImage imgObj = varStore.GetObject() as RawImage;
            ScreenAdaption();
        }

        /// <summary>
        /// Writes the current CityBoom and CityStable values, formatted as currency, into the
        /// prosperity and safe counters.
        /// </summary>
        private void OnPropChange()
        {
            mBoomAmount.text = API.Tools.CurrencyToString(API.Role.CityBoom);
            mStableAmount.text = API.Tools.CurrencyToString(API.Role.CityStable);
        }

        void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }
        /// <summary>
        /// Sizes the background, the frame, the NPC portrait, the dialog box and the name tags from
        /// the current screen aspect ratio, then the option list. It does all of this only when the
        /// portrait transform exists.
        /// </summary>
        void ScreenAdaption()
        {
            if (mNPCImgTrans != null)
            {
                // Ratio bands: above 2.3 it is fixed at 2.3, between 2 and 2.3 it follows the
                // screen, between 1.33 and 2 the height grows, and below 1.33 it is fixed at 1.33.
                float ratio = (float) Screen.width / (float) Screen.height;
                //设置背景的尺寸
                if (mBGRectTrans != null)
                {
                    // Above 2.3 the background stops widening: 720 × 2.3 = 1656 by 720.
                    if (ratio > MAX_MATCH_WIDTH_RATIO)
                    {
                        mBGRectTrans.sizeDelta = new Vector2(720 * MAX_MATCH_WIDTH_RATIO, 720f);
                    }
                    else if (ratio >= 2f)
                    {
                        mBGRectTrans.sizeDelta = new Vector2(720 * ratio, 720f);
                    }
                    else if (ratio >= MIN_MATCH_WIDTH_RATIO)
                    {
                        // The height keeps a width of 1280 on screen, with a floor of 720, and the
                        // width is always twice the height. At 16:9 this gives 720 by 1440; at 4:3
                        // it gives 960 by 1920.
                        float height = Screen.height / ((float)Screen.width) * 1280;
                        height = height < 720f ? 720f : height;
                        float width = 2 * height;
                        mBGRectTrans.sizeDelta = new Vector2(width, height);
                    }
                    else
                    {
                        // Narrower than 1.33, the size is fixed at 1280 / 1.33 ≈ 962.4 high and ≈
                        // 1924.8 wide.
                        float height = 1280f / MIN_MATCH_WIDTH_RATIO;
                        float width = 2 * height;
                        mBGRectTrans.sizeDelta = new Vector2(width, height);
                    }
                }

                if (mFrameTrans != null)
                {
                    // The frame uses the same bands as the background but keeps a width of 1280 up
                    // to a ratio of 2.
                    if (ratio > MAX_MATCH_WIDTH_RATIO)
                    {
                        mFrameTrans.sizeDelta = new Vector2(720 * MAX_MATCH_WIDTH_RATIO, 720f);
                    }
                    else if (ratio >= 2f)
                    {
                        mFrameTrans.sizeDelta = new Vector2(ratio * 720, 720f);
                    }
                    else if (ratio >= MIN_MATCH_WIDTH_RATIO)
                    {
                        // Between 1.33 and 2 the frame is at least 1280 by 720. At 16:9 it is 1280
                        // by 720; at 4:3 it is 1280 by 960.
                        float height = Screen.height / ((float)Screen.width) * 1280;
                        height = height < 720f ? 720f : height;

                        float width = ((float)Screen.width) / Screen.height * 720;
                        width = width < 1280f ? 1280f : width;

                        mFrameTrans.sizeDelta = new Vector2(width, height);
                    }
                    else
                    {
                        // 1280 / 1.33 ≈ 962.4 is already above 720, so the floor has no effect in
                        // this band.
                        float height = 1280f / MIN_MATCH_WIDTH_RATIO;
                        height = height < 720f ? 720f : height;
                        float width = 1280f;
                        mFrameTrans.sizeDelta = new Vector2(width, height);
                    }
                }

                if (mNPCImgTrans != null)
                {
                    // A zero size means no portrait image is set. Returning here leaves the dialog
                    // box and option list layout for this call unchanged.
                    Vector2 size = mNPCImgTrans.sizeDelta;
                    //如果没有图片，size为零
                    if (size.x <= 0 || size.y <= 0)
                    {
                        return;
                    }

                    // Native size gives the texture's own proportions, which the fit below relies
                    // on.
                    mNPCRawImage.SetNativeSize();
                    var targetSize = Vector2.one;
                    // The longer side is fitted to 720 while keeping the aspect ratio. For
                    // example, a native 500×1000 becomes 360×720.
                    if (mNPCImgTrans.sizeDelta.y > mNPCImgTrans.sizeDelta.x)
                    {
                        targetSize = new Vector2(720f * (mNPCImgTrans.sizeDelta.x / mNPCImgTrans.sizeDelta.y), 720f);
                    }
                    else
                    {
                        targetSize = new Vector2(720f, 720f * (mNPCImgTrans.sizeDelta.y / mNPCImgTrans.sizeDelta.x));
                    }
                    // Scale factors against the size from before SetNativeSize. Multiplied back
                    // below, they turn that size into targetSize.
                    var ratios = new Vector2(targetSize.x / size.x, targetSize.y / size.y);

                    // Screens narrower than 16:9 enlarge the portrait by 1.7778 / ratio, with the
                    // ratio clamped at 1.33. At 4:3 that is ×1.333, so 360×720 becomes 480×960.
                    if (ratio < MATCH_HEIGHT_RATIO)
                    {//先匹配宽
                        ratios *= MATCH_HEIGHT_RATIO / Mathf.Clamp(ratio, MIN_MATCH_WIDTH_RATIO, 5);
                    }

                    var scale = Vector2.one;

                    // The scale is one, so the result is targetSize times any enlargement above.
                    size = new Vector2(ratios.x * scale.x * size.x, ratios.y * scale.y * size.y);

                    if (size.x <= 0 || size.y <= 0)
                    {
                        return;
                    }

                    Vector2 mPivot = Vector2.zero;

                    float frameWidth = size.x / size.y;

                    //图片宽度被分成2份，1份是最大可偏移距离
                    float basePixelWidth = size.x / 2 + mPivot.x;

                    float basePixelHeight = size.y / 2 + mPivot.y;

                    // The portrait is anchored at half of its larger side on both axes. For
                    // example, 480×960 is placed at (480, 480).
                    float absOffset = Mathf.Max(basePixelWidth, basePixelHeight);

                    Vector2 offset = new Vector2(absOffset, absOffset);

                    mNPCImgTrans.localEulerAngles = Vector2.zero;
                    mNPCImgTrans.sizeDelta = size;
                    mNPCImgTrans.anchoredPosition = offset;
                }

                if (mNPCImgTrans != null && mDialogTrans != null)
                {
                    // The dialog height is the portrait height divided by 2.5, capped at 284.44446
                    // / ratio and then clamped to 160–320. A 720-tall portrait at 16:9 gives 288,
                    // which the cap lowers to 160.
                    var height = mNPCImgTrans.sizeDelta.y / 2.5f;

                    if (height > 284.44446f / ratio)
                    {
                        height = 284.44446f / ratio;
                    }

                    height = Mathf.Clamp(height, 160, 320);
                    mDialogTrans.sizeDelta = new Vector2(mDialogTrans.sizeDelta.x, height);
                    // The y position is set to half the box height.
                    mDialogTrans.anchoredPosition = new Vector2(mDialogTrans.anchoredPosition.x, mDialogTrans.sizeDelta.y / 2);

                    if (mNPCNameTrans != null)
                    {
                        // The NPC name sits directly above the dialog box, lined up with the
                        // portrait's x and lowered 5 units.
                        mNPCNameTrans.anchoredPosition = new Vector2(mNPCImgTrans.anchoredPosition.x, mDialogTrans.anchoredPosition.y + mDialogTrans.sizeDelta.y / 2 + mNPCNameTrans.sizeDelta.y / 2 - 5);
                    }

                    if (mPlayerNameTrans != null)
                    {
                        mPlayerNameTrans.anchoredPosition = new Vector2(mPlayerNameTrans.anchoredPosition.x, mDialogTrans.anchoredPosition.y + mDialogTrans.sizeDelta.y / 2 + mPlayerNameTrans.sizeDelta.y / 2);
                    }
                }
            }

            // The option list is laid out again here because its width depends on the screen
            // ratio.
            RefreshScrollTrans();
        }

        /// <summary>
        /// Sets the option list's width, x position and column count. More than three options on a
        /// screen at least 1.5 wide get two columns; otherwise there is one column.
        /// </summary>
        void RefreshScrollTrans()
        {
            if (mChosenScroll != null && mChosenGridLayoutGroup != null)
            {

                RectTransform rectTrans = mChosenScroll.GetComponent<RectTransform>();
                RectTransform rectTransChild = mChosenGridLayoutGroup.GetComponent<RectTransform>();

                if (mChosenScroll.ObjectData != null && rectTransChild != null && rectTrans != null)
                {
                    var ratio = ((float)Screen.width) / Screen.height;

                    // The ratio is clamped to 1.77778–2.3, so the width scales from 1280 at 16:9
                    // up to about 1656.
                    var t = Mathf.Clamp(ratio, 1.77778f, MAX_MATCH_WIDTH_RATIO);
                    if (mChosenScroll.ObjectData.Count > 3 && ratio >= 1.5f)
                    {//2
                        float width = t / 1.77778f * 1280;
                        rectTrans.sizeDelta = new Vector2(width, rectTrans.sizeDelta.y);
                        rectTrans.anchoredPosition = new Vector2(0, rectTrans.anchoredPosition.y);

                        mChosenGridLayoutGroup.constraintCount = 2;
                        mChosenGridLayoutGroup.AutoLayout();
                    }
                    else
                    {//1
                        // A single column is 1.6 times narrower and shifted right by a quarter of
                        // its width. At 16:9 that is 800 wide at x = 200.
                        float width = (t / 1.77778f) * 1280 / 1.6f;
                        rectTrans.sizeDelta = new Vector2(width, rectTrans.sizeDelta.y);
                        rectTrans.anchoredPosition = new Vector2(width / 4, rectTrans.anchoredPosition.y);

                        mChosenGridLayoutGroup.constraintCount = 1;
                        mChosenGridLayoutGroup.AutoLayout();

                    }
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the listeners added in OnStart for the mask, close button, history list and
        /// dialog box, then unbinds the role properties and the screen event.
        /// </summary>
        public override void OnDestroy()
        {
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickMask);
                mMaskBtn = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandlerHandler);
                mBtnClose = null;
            }

            if (chatScrollRect != null)
            {
                chatScrollRect.RemoveEventListener(OnSelectOption, OnDailyOptionItemClick);

                chatScrollRect.ClearCells();
                chatScrollRect = null;
            }
            if (mDialogBtn != null)
            {
                mDialogBtn.onClick.RemoveListener(OnClickDialogBtnHandler);
                mDialogBtn = null;
            }
            API.Role.UnBindProp("CityBoom", OnPropChange);
            API.Role.UnBindProp("CityStable", OnPropChange);
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            base.OnDestroy();

        }

        void OnClickAgreeHandler()
        {

        }

        void OnClickRefuseHandler()
        {

        }

        /// <summary>
        /// Asks the owner to close the panel through a close event with no data.
        /// </summary>
        void OnClickCloseHandlerHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Either counter button opens an OK message box that shows both the prosperity and
        /// stability values.
        /// </summary>
        public void OnDesBtn()
        {
            var mPerperityString = API.Tools.CurrencyToString(API.Role.CityBoom);
            var mFStablfString = API.Tools.CurrencyToString(API.Role.CityStable);
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_HeroGPInter19", mPerperityString, mFStablfString),
                MessageBoxType.OK);
        }
    }
}
