/*
 * Runs the tavern interaction panel for a single recruitable card, which is either a hero or a
 * soldier. OnShow reads a CardRecruitInfo from slot 0 and fills the owned count, favor bar, texts
 * and card photo. It then calls UpdateInteract, which uses FiltItem to build the list of action
 * rows, and UpdateChat, which uses ParseDialog and OnShowChat to build the chat history from the
 * cached PubRecuitRecord. Row clicks bubble as ON_CLICK_* UIEvents to handlers here, which pack a
 * send VarStore and re-dispatch it. UpdateInteract must run before ParseDialog because it assigns
 * mInteractTypeSerial. The named timers "OnShowFullChat" and "OnShowSayGoodbyeTimer" delay the
 * final chat lines.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Timer;
using TimerD = Civilization.Core.Timer.Timer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using static Civilization.GameLogic.Service.PubInterActPanelService;
using static Civilization.GameLogic.Service.PubRecruitPanelService;
namespace Civilization.GameLogic.UI
{
    public class PubInterActPanel : IPanel
    {
        /// <summary>
        /// Cell classes and the panel share these event ids. InterActCell dispatches 1001, 1004 and
        /// 1005, which OnStart routes to handlers on mInteractScroll. The panel re-dispatches 1001
        /// itself and sends 1002 or 1003 from OnClickBtnCheckHandler.
        /// </summary>
        public const int ON_CLICK_STOP_INTERACT = 1005;    //NPC离开
        public const int ON_CLICK_RANDOM = 1004;    //随机交互
        public const int ON_CLICK_INTERACT = 1001;  //点击交互项
        public const int ON_CLICK_CHECK = 1002; //查看英雄信息
        public const int ON_CLICK_SOLDIER = 1003;   //查看兵种信息

        private FlyEffect flyEffect = new FlyEffect();

        /// <summary>
        /// ParseDialog shows or hides this once per parsed interaction, so the last interaction in
        /// the dialog decides its final visibility.
        /// </summary>
        private GameObject mActions = null;

        private Button mbtnClose = null;
        private Button mbtnCheck = null;
        private Transform mCardParent = null;
        private CText mRecruitCount = null;
        private CText mCardDesc = null;
        private CText mFavorTitle = null;
        private CText mFavorNum = null;
        private Slider mFavorSlider = null;
        private CText mCheckBtnTex = null;
        private CText mIsOwn = null;

        private LogicScrollRect mChatScroll = null;
        private LoopScrollRect mInteractScroll = null;
        private LoopScrollRect mHeroRect = null;

        /// <summary>
        /// OnShow sets this from VarStore slot 0. GetCount, UpdateInteract, UpdateChat,
        /// SetFavorPart, OnInterActResult and the click handlers read it without a null check, so
        /// OnShow must succeed first.
        /// </summary>
        private CardRecruitInfo mCardInfo = null;
        /// <summary>
        /// Built in OnShow from the card's HeroInfo. Its strID is then replaced by mTempID, so
        /// later lookups keyed on mGeneral.strID may use the matching Arms item id instead of the
        /// card's own id.
        /// </summary>
        private General mGeneral = null;
        private CText mCopperAmount = null;
        private CText mSilverAmount = null;
        private EffectWatcher mEffect = null;
        private NumText flyEffectFavorNum = null;
        private HeroCardPhoto mHeroCardPhoto;
        /// <summary>
        /// Assigned only inside UpdateInteract(bool). ParseDialog and FiltItem use it directly, so
        /// they depend on UpdateInteract having run earlier.
        /// </summary>
        private InteractiveTypeSerializer mInteractTypeSerial = null;
        private RawImage mBg = null;
        private RawImage mMask = null;
        /// <summary>
        /// OnShow writes this, and so does GetCount for hero cards, so every GetCount call can
        /// change it.
        /// </summary>
        private string mTempID = null; //用于显示礼物数量的对应英雄ID

        /// <summary>
        /// Holds the dialog string ParseDialog last handled. When the card's strDialog is
        /// unchanged, UpdateChat skips parsing and the chat list stays as it is.
        /// </summary>
        private string mlastChatContent = null;
        /// <summary>
        /// OnInterActResult copies the old mnFavor here before it stores the new value.
        /// </summary>
        private float mnPreFavor = 0;
        /// <summary>
        /// Holds the latest favor from OnInterActResult and stays 0 until the first result arrives.
        /// SayGoodbye uses it when called with favor -1.
        /// </summary>
        private int mnFavor = 0;
        /// <summary>
        /// ParseDialog and SayGoodbye also read this to choose among the four owned/not-owned
        /// hero/soldier favor labels.
        /// </summary>
        private bool mbInPack = false;  // 标志记录此英雄在酒馆信息时是否为自己包内数量;
        private static List<string> rareHeroTipList = new List<string>();    //只显示一次稀有度大于4的未召唤单将/兵的确认弹窗
        private string mPreInterContent = string.Empty;//上一次交互的内容

        public PubInterActPanel()
            : base("PubInterActPanel", true)
        {
        }

        /// <summary>
        /// Chat bubble cell with Yes/No buttons. It answers a task offer by sending a packet
        /// straight to the server instead of bubbling an event to the panel.
        /// </summary>
        public class PubChatCell : FakeChatCell
        {
            private Button mBtnYes;
            private Button mBtnNo;

            PubInterChat mPubInterData;

            /// <summary>
            /// Both listeners added here are removed in Destroy. The children are looked up under
            /// "Content/BtnYes" and "Content/BtnNo".
            /// </summary>
            public override void Init()
            {
                base.Init();
                mBtnYes = GetChild<Button>("Content/BtnYes");
                mBtnNo = GetChild<Button>("Content/BtnNo");

                mBtnYes.onClick.AddListener(AcceptTask);
                mBtnNo.onClick.AddListener(RefuseTask);
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                // The cast result is kept so that SendTask can read the card index and interaction
                // type of the bubble being answered.
                mPubInterData = value as PubInterChat;
            }

            private void AcceptTask()
            {
                SendTask(true);
            }

            private void RefuseTask()
            {
                SendTask(false);
            }

            /// <summary>
            /// Packet layout in order: the sub-type int, the card index, the interaction type, then
            /// 2 for accept or 3 for refuse. It goes out on the tavern custom message.
            /// </summary>
            private void SendTask(bool accept)
            {
                VarStore varStore = VarStore.CreateVarStore();
                //增加发包子类型
                varStore.AddInt(3);
                varStore.AddInt(mPubInterData.nCardIndex);
                varStore.AddInt(mPubInterData.nInteractType);
                if (accept)
                {
                    varStore.AddInt(2);
                }
                else
                {
                    varStore.AddInt(3);
                }
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUB, varStore);
            }

            public override void ClearData()
            {
                base.ClearData();
                // Dropping the reference keeps a recycled cell from answering for a bubble it no
                // longer shows.
                mPubInterData = null;
            }

            public override void Destroy()
            {
                // Listeners are removed before the base teardown so the buttons don't keep calling
                // into a destroyed cell.
                mBtnYes.onClick.RemoveListener(AcceptTask);
                mBtnNo.onClick.RemoveListener(RefuseTask);
                base.Destroy();
            }
        }

        /// <summary>
        /// One row of the action list. It renders an InteractiveTypeInfoAdv, with the text, button
        /// label and cost badge, and on click it bubbles an ON_CLICK_* UIEvent that the panel's
        /// scroll listeners receive.
        /// </summary>
        public class InterActCell : ScrollCellBase
        {
            CText mDesc;
            Button mBtnAction;
            CText mActionText;
            CStateImage mCostImage;
            CText mCostText;
            InteractiveTypeInfoAdv mInteractType = null;
            string mInterContent;
            //刷新解决网络延迟，防止重复发送的开关
            bool mbRefreshed = true;

            /// <summary>
            /// The button and cost widgets are found by fixed child paths. The click listener is
            /// attached only when "BtnAction" exists.
            /// </summary>
            public override void Init()
            {
                mDesc = GetChild<CText>("Desc");
                mBtnAction = GetChild<Button>("BtnAction");
                mActionText = GetChild<CText>("BtnAction/Text");
                if (mBtnAction != null)
                {
                    mBtnAction.onClick.AddListener(OnClickAction);
                }
                mCostImage = GetChild<CStateImage>("BtnAction/Cost");
                mCostText = GetChild<CText>("BtnAction/Cost/Amount");
            }

            /// <summary>
            /// Besides removing its listener, the button's GameObject is taken out of the
            /// ButtonCool registry, so no cooldown entry outlives the cell.
            /// </summary>
            public override void Destroy()
            {
                mDesc = null;
                mActionText = null;
                if (mBtnAction != null)
                {
                    mBtnAction.onClick.RemoveListener(OnClickAction);
                    API.ButtonCool.Remove(mBtnAction.gameObject);
                    mBtnAction = null;
                }
                mCostImage = null;
                mCostText = null;
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                // Each refill re-arms the row, so the first click after new data always passes the
                // check in OnClickAction.
                mbRefreshed = true;
                mInteractType = value as InteractiveTypeInfoAdv;
                // Data of any other type returns early and leaves the widgets showing whatever
                // they had before.
                if (mInteractType == null)
                {
                    return;

                }

                // A miss row shows only its text and no cost. OnClickAction turns a click on it
                // into ON_CLICK_STOP_INTERACT.
                if (mInteractType.bMiss)
                {
                    mCostImage.gameObject.SetActive(false);

                    mDesc.text = mInteractType.strMissContent;
                    return;
                }

                // 根据mInteractType的属性显示内容;
                string strInPack = string.Empty;
                // The suffix picks the owned-card variant of every text key. For example, Desc
                // "Foo_Desc" is looked up as "Foo_Desc_InPack".
                if (mInteractType.bInPack)
                {
                    strInPack = "_InPack";
                }

                // A money-for-money option carries its own sub-interaction, and that takes
                // precedence for the text and cost shown. The parent mInfo still supplies the type
                // id sent on click.
                if (mInteractType.mSubInter != null)
                {
                    OnUpdateUI(mInteractType.mSubInter, strInPack, mInteractType.bEnoughMoney);
                }
                else
                {
                    OnUpdateUI(mInteractType.mInfo, strInPack, mInteractType.bEnoughMoney);
                }
            }

            /// <summary>
            /// Fills the description, button label and cost badge from the chosen interaction info.
            /// It also stores mInterContent, the trimmed description that OnClickAction sends and
            /// the panel keeps as mPreInterContent.
            /// </summary>
            private void OnUpdateUI(InteractiveTypeInfo interInfo, string strInPack, bool enoughMoney)
            {
                mInterContent = API.Text.GetUIString(API.StringHelper.StringBuilder(interInfo.Desc, strInPack));
                mDesc.text = mInterContent;

                // 去除文本中的颜色字符串标记;
                int nPos = mInterContent.IndexOf("<colo");
                if (nPos != -1)
                {
                    mInterContent = mInterContent.Remove(nPos, mInterContent.Length - nPos);
                }

                nPos = mInterContent.IndexOf("（");
                if (nPos != -1)
                {
                    mInterContent = mInterContent.Remove(nPos, mInterContent.Length - nPos);
                }

                mActionText.text = API.Text.GetUIString(API.StringHelper.StringBuilder(interInfo.Name, strInPack));

                // 招待和接载的消耗设置为不可见;
                if (interInfo.Consume.ItemVaule == 0 || interInfo.InterActOpType == 4)
                {
                    mCostImage.gameObject.SetActive(false);
                }
                else
                {
                    mCostImage.SetState(interInfo.Consume.ItemName);
                    if (enoughMoney)
                    {
                        mCostText.text = API.Text.GetUIString("StaticsFontColorGreen", interInfo.Consume.ItemVaule.ToString());
                    }
                    else
                    {
                        mCostText.text = API.Text.GetUIString("StaticsFontColorRed2", interInfo.Consume.ItemVaule.ToString());
                    }
                    mCostImage.gameObject.SetActive(true);
                }
            }

            /// <summary>
            /// The click proceeds when ButtonCool.Click with a 1-second argument returns true, or
            /// when the row hasn't been clicked since its last SetData. The flag is cleared at
            /// once, so further clicks depend only on ButtonCool.
            /// </summary>
            private void OnClickAction()
            {
                if (API.ButtonCool.Click(mBtnAction.gameObject, 1f) || mbRefreshed)
                {
                    //打开过就立即关闭按键，等到刷新状态
                    mbRefreshed = false;
                    if (mInteractType.bMiss)
                    {
                        DispatchEvent(new UIEvent(PubInterActPanel.ON_CLICK_STOP_INTERACT, null));
                    }
                    else
                    {
                        if (mInteractType.mSubInter == null)
                        {
                            // Payload for ON_CLICK_INTERACT: the interaction type, the trimmed
                            // text and the consume currency id. OnClickInterActHandler reads them
                            // as GetInt(0), GetString(1) and GetInt(2).
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(mInteractType.mInfo.InteractiveType);
                            varStore.AddString(mInterContent);
                            varStore.AddInt(mInteractType.mInfo.Consume.ItemName);
                            DispatchEvent(new UIEvent(PubInterActPanel.ON_CLICK_INTERACT, varStore));
                        }
                        else
                        {
                            // Payload for ON_CLICK_RANDOM: the parent type, the sub type and the
                            // text. OnClickInterRandomHandler reads them as GetInt(0), GetInt(1)
                            // and GetString(2).
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(mInteractType.mInfo.InteractiveType);
                            varStore.AddInt(mInteractType.mSubInter.InteractiveType);
                            varStore.AddString(mInterContent);
                            DispatchEvent(new UIEvent(PubInterActPanel.ON_CLICK_RANDOM, varStore));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Resolves widgets and wires listeners once. The background follows the inner-city style.
        /// The check button stays hidden, and the card photo loaded later in
        /// OnLoadHeroCardPhotoComplete triggers the check action instead.
        /// </summary>
        public override void OnStart()
        {
            //Game Background
            mBg = GetChild<RawImage>("UIFrame/Background");
            if (mBg != null)
            {
                if (API.Role.InnerCityStyle == (int)Civilization.Logic.InnerCity.BuildStyle.EuropeStyle)
                {
                    API.UITools.SetRawImage(mBg, ResourceDefine.CDialoguePanel_Model_Path, "Luo_lvguan");
                }
                else
                {
                    API.UITools.SetRawImage(mBg, ResourceDefine.CDialoguePanel_Model_Path, "Han_lvguan");
                }
            }

            mMask = GetChild<RawImage>("UIFrame/Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }


            mCopperAmount = GetChild<CText>("Capital/Copper/Text");
            mSilverAmount = GetChild<CText>("Capital/Silver/Text");

            mActions = GetChild("Actions");
            mRecruitCount = GetChild<CText>("Card/RecruitCount");
            mIsOwn = GetChild<CText>("Card/IsOwn");
            mCardDesc = GetChild<CText>("Actions/Desc");
            mFavorTitle = GetChild<CText>("Actions/Favor/FavorTitle");
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            // This listener is removed in OnDestroy.
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mbtnCheck = GetChild<Button>("Card/BtnCheck");
            mbtnCheck.gameObject.SetActive(false);
            mCheckBtnTex = GetChild<CText>("Card/BtnCheck/Text");
            mCardParent = GetChild<Transform>("Card");

            mInteractScroll = GetChild<LoopScrollRect>("Actions/Scroll");
            // InterActCell events bubble to this scroll. These three registrations are the only
            // path by which row clicks reach the panel's handlers.
            if (mInteractScroll != null)
            {
                mInteractScroll.SetCellClass<InterActCell>();
                mInteractScroll.AddEventListener(ON_CLICK_INTERACT, OnClickInterActHandler);
                mInteractScroll.AddEventListener(ON_CLICK_RANDOM, OnClickInterRandomHandler);
                mInteractScroll.AddEventListener(ON_CLICK_STOP_INTERACT, OnClickStopInterHandler);
            }

            mHeroRect = GetChild<LoopScrollRect>("Actions/HeroScroll");
            if (mHeroRect != null)
            {
                mHeroRect.SetCellClass<PubInterActHeroCell>();
                // Clicking a hero in the useful-hero list opens the hero card info panel through
                // OnClickHero.
                mHeroRect.AddEventListener(PubInterActHeroCell.OnClickPropItemID, OnClickHero);
            }

            mFavorNum = GetChild<CText>("Actions/Favor/FavorSlider/FavorNum");
            mFavorSlider = GetChild<Slider>("Actions/Favor/FavorSlider");
            flyEffectFavorNum = GetChild<NumText>("EffectItem/NumText");

            // The chat scroll component is added in code, so it only exists after OnStart has run.
            InitChatScroll();
        }

        /// <summary>
        /// Adds a LogicVerticalScrollRect to "ChatScroll" at runtime and configures it as
        /// vertical-only, clamped and without inertia. It uses the prefab pool and content found
        /// under that object, with PubChatCell as the cell class. If "ChatScroll" is absent,
        /// mChatScroll stays null.
        /// </summary>
        private void InitChatScroll()
        {
            GameObject ChatScrollGO = GetChild("ChatScroll");
            if (ChatScrollGO != null)
            {
                var ChatScrollRect = ChatScrollGO.AddComponent<LogicVerticalScrollRect>();
                var ChatScrollPool = GetChild<ScrollRectPool>("ChatScroll/Pools");
                if (ChatScrollPool != null)
                {
                    ChatScrollRect.PrefabPool = ChatScrollPool;
                }

                var ChatScrollContent = GetChild<RectTransform>("ChatScroll/Content");
                ChatScrollRect.content = ChatScrollContent;
                ChatScrollRect.threshold = 100;
                ChatScrollRect.movementType = LogicScrollRect.MovementType.Clamped;
                ChatScrollRect.inertia = false;
                ChatScrollRect.elasticity = 0.1f;
                ChatScrollRect.decelerationRate = 0.135f;
                ChatScrollRect.scrollSensitivity = 1f;
                ChatScrollRect.vertical = true;
                ChatScrollRect.horizontal = false;

                mChatScroll = ChatScrollRect;
                mChatScroll.SetCellClass<PubChatCell>();
            }
        }

        /// <summary>
        /// 更新金钱
        /// </summary>
        private void UpdateCapital()
        {
            // Runs only while CapitalService is running. Copper goes through CurrencyToString and
            // silver is shown as a plain number. OnShow and each UpdateChat call this, so the
            // balances refresh after every interaction.
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService mCapitalService = API.DataService.Get<CapitalService>();
                if (mCapitalService != null)
                {
                    mCopperAmount.text = API.Tools.CurrencyToString(mCapitalService.Copprer, false);
                    mSilverAmount.text = mCapitalService.Silver.ToString();
                }
            }
        }

        /// <summary>
        /// The argument must hold a CardRecruitInfo at slot 0, while the base receives null. The
        /// steps run in this order: counts, General creation, favor, photo load, texts, action
        /// list, chat, useful-hero list and owned label.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);

            UpdateCapital();

            //初始化英雄信息
            mCardInfo = varStore.GetObject(0) as CardRecruitInfo;
            if (mCardInfo == null)
            {
                return;
            }
            // Hero cards test ownership with IsGeneralGainedByID. Other cards test it with
            // IsHadByID.
            bool heroIsGainedByID = false;  //标记此英雄是否已经获得
            bool bIsHeroCard = (mCardInfo.heroInfo.ItemType == (int)ItemType.Hero);
            if (bIsHeroCard)
            {
                if (API.DataService.StateRunning<GeneralInfoService>())
                {
                    GeneralInfoService gSvr = API.DataService.Get<GeneralInfoService>();
                    if (API.DataService.StateRunning<MaterialInfoService>())
                    {
                        string tempID = string.Empty;
                        int heroNum = 0;
                        // GetHeroUpgradeCount finds the Arms item sharing the card's suit id and
                        // returns its amount. mTempID takes that item's id when the amount is
                        // positive, otherwise the card's id. The shown count adds 1 when the hero
                        // is owned, so 3 items plus an owned hero shows 4.
                        heroNum = GetHeroUpgradeCount(ref tempID);
                        if (heroNum > 0 && !string.IsNullOrEmpty(tempID))
                        {
                            mTempID = tempID;
                        }
                        else
                        {
                            mTempID = mCardInfo.heroInfo.ID;
                        }
                        heroIsGainedByID = gSvr.IsGeneralGainedByID(mCardInfo.heroInfo.ID);
                        mRecruitCount.text = API.Text.GetUIString("UIRecruit036", heroIsGainedByID ? heroNum + 1 : heroNum);
                    }
                }
            }
            else
            {
                if (API.DataService.StateRunning<MaterialInfoService>())
                {
                    int nHaveMaterialCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(mCardInfo.heroInfo.ID);
                    heroIsGainedByID = API.DataService.Get<GeneralInfoService>().IsHadByID(mCardInfo.heroInfo.ID);
                    mTempID = mCardInfo.heroInfo.ID;
                    mRecruitCount.text = API.Text.GetUIString("UIRecruit036", nHaveMaterialCount);
                }
            }

            // GetCount repeats the branch above and reassigns mTempID. Its result is what the
            // count label finally shows.
            mRecruitCount.text = API.Text.GetUIString("UIRecruit036", GetCount());

            // Replacing strID with mTempID means the photo, hero icon paths, rare-prompt list and
            // ShowUsefulHero all key on the Arms item id when one was found with a positive
            // amount.
            mGeneral = new General(mCardInfo.heroInfo, true, 1, 0);
            mGeneral.strID = mTempID;

            SetBtnCheckVisible(bIsHeroCard);
            // The bar starts from the card's cached favor. mnFavor isn't set here and stays 0
            // until OnInterActResult.
            SetFavorPart(mCardInfo.favor);

            // The load is asynchronous. InitHeroCardPhoto runs in the completion callback and uses
            // mGeneral as it stands at that moment.
            LoadHeroCardPhoto();

            // 根据mGeneral的属性显示内容;
            if (bIsHeroCard)
            {
                if (heroIsGainedByID)
                {
                    mFavorTitle.text = API.Text.GetUIString("UITavernHadHeroFavor");
                    mCardDesc.text = API.Text.GetUIString("UITavernHadHeroDesc");
                }
                else
                {
                    mFavorTitle.text = API.Text.GetUIString("UITavernNotHadHeroFavor");
                    mCardDesc.text = API.Text.GetUIString("UITavernNotHadHeroDesc");
                }
            }
            else
            {
                if (heroIsGainedByID)
                {
                    mFavorTitle.text = API.Text.GetUIString("UITavernHadSoldierFavor");
                    mCardDesc.text = API.Text.GetUIString("UITavernHadSoldierDesc");
                }
                else
                {
                    mFavorTitle.text = API.Text.GetUIString("UITavernNotSoldierFavor");
                    mCardDesc.text = API.Text.GetUIString("UITavernNotSoldierDesc");
                }
            }

            // Stored for ParseDialog and SayGoodbye. For hero cards this comes from
            // IsGeneralGainedByID, not the IsHadByID used for their "_InPack" suffix.
            mbInPack = heroIsGainedByID;

            // UpdateInteract has to run first because it assigns mInteractTypeSerial, which
            // ParseDialog uses. The -1 is ignored here because missType defaults to NONE.
            UpdateInteract(heroIsGainedByID);
            UpdateChat(-1);

            // ShowUsefulHero also fills mHeroRect. When it reports heroes, the description is
            // hidden to make room for that list.
            bool usefullhero = ShowUsefulHero(mGeneral);
            //可使用的情况下隐藏desc
            if (usefullhero)
            {
                mCardDesc.gameObject.SetActive(false);
            }

            SetIsOwn(mGeneral, usefullhero);

        }

        //获取个数
        public int GetCount()
        {
            bool heroIsGainedByID= false;  //标记此英雄是否已经获得
            bool bIsHeroCard = (mCardInfo.heroInfo.ItemType == (int)ItemType.Hero);
            if (bIsHeroCard)
            {
                if (API.DataService.StateRunning<GeneralInfoService>())
                {
                    GeneralInfoService gSvr = API.DataService.Get<GeneralInfoService>();
                    if (API.DataService.StateRunning<MaterialInfoService>())
                    {
                        string tempID = string.Empty;
                        int heroNum = 0;
                        heroNum = GetHeroUpgradeCount(ref tempID);
                        if (heroNum > 0 && !string.IsNullOrEmpty(tempID))
                        {
                            mTempID = tempID;
                        }
                        else
                        {
                            mTempID = mCardInfo.heroInfo.ID;
                        }
                        heroIsGainedByID = gSvr.IsGeneralGainedByID(mCardInfo.heroInfo.ID);
                        return heroIsGainedByID ? heroNum + 1 : heroNum;
                    }
                }
            }
            else
            {
                if (API.DataService.StateRunning<MaterialInfoService>())
                {
                    return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(mCardInfo.heroInfo.ID);
                }
            }
            return 0;
        }

        /// <summary>
        /// Only SoldierUp cards with nColor of 3 or more get text; all others get an empty string.
        /// The key is UIRecruit047 when a useful hero exists, otherwise UIRecruit046 or
        /// UIRecruit045 depending on whether any general has this soldier type. ShowUsefulHero
        /// needs nColor above 3, so a color-3 card never gets UIRecruit047.
        /// </summary>
        private void SetIsOwn(General general, bool haveUsefulHero)
        {
            if (mIsOwn != null && general != null)
            {
                // 橙卡兵战符为自己没有的兵种时，显示未召唤
                if (general.nCardType == HeroManager.Card_Type.SoldierUp && general.nColor >= 3)
                {
                    bool soldierleveleexist = false;
                    if (API.DataService.StateRunning<GeneralInfoService>())
                    {
                        GeneralInfoService _PropertyService = API.DataService.Get<GeneralInfoService>();
                        if (_PropertyService != null)
                        {
                            soldierleveleexist = _PropertyService.GernalsHasSoldierType(general.strID);
                        }
                    }
                    if (haveUsefulHero)
                    {
                        mIsOwn.text = API.Text.GetUIString("UIRecruit047");
                    }
                    else
                    {
                        mIsOwn.text = soldierleveleexist ? API.Text.GetUIString("UIRecruit046") : API.Text.GetUIString("UIRecruit045");
                    }
                }
                else
                {
                    mIsOwn.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Finds generals that can use this soldier card by dividing the card's SoldierLvType by
        /// 100; for example, 1203 becomes type 12. The list is handed to mHeroRect before the count
        /// check. It returns true only for a non-empty list and false when the card isn't SoldierUp
        /// above color 3 or a service or record is missing.
        /// </summary>
        private bool ShowUsefulHero(General general)
        {
            //橙卡兵以上品质的兵战符有武将兵种显示
            if (general != null && general.nCardType == HeroManager.Card_Type.SoldierUp && general.nColor > 3)
            {
                if (API.DataService.StateRunning<HeroSoldierDataService>())
                {
                    var heroSerial = API.Serial.GetSerializer<HeroSerializer>();
                    HeroSoldierDataService heroSoldierService = API.DataService.Get<HeroSoldierDataService>();
                    if (heroSoldierService != null && heroSerial != null)
                    {
                        HeroInfo CardInfo = heroSerial.GetHeroInfoByHeroId(general.strID);
                        if (CardInfo != null && CardInfo.SoldierLvType != 0)
                        {
                            List<General> mHeroGeneral = heroSoldierService.GetGeneralListBySoldierRealType(CardInfo.SoldierLvType / 100);
                            mHeroRect.SetObjectsToFill(new ArrayList(mHeroGeneral));
                            if (mHeroGeneral != null && mHeroGeneral.Count > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public void PlayEffect(int favor)
        {
        }

        private void OnFlyFinish(BubbleEventBase bEvent)
        {
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
        }

        /// <summary>
        /// Public refresh. It re-evaluates ownership with IsHadByID for any card type, then
        /// rebuilds the action list. It leaves mbInPack unchanged.
        /// </summary>
        public void UpdateInteract()
        {
            bool heroIsGainedByID = false;  //标记此英雄是否已经获得
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                heroIsGainedByID = API.DataService.Get<GeneralInfoService>().IsHadByID(mCardInfo.heroInfo.ID);
            }

            UpdateInteract(heroIsGainedByID);
        }

        /// <summary>
        /// Reads the cached record for mCardInfo.nIndex. A missing or deleted card leaves the list
        /// as it was. Otherwise strInterAct is split on ';' into "type" or "type:capital:prompt"
        /// entries, and FiltItem turns them into rows.
        /// </summary>
        private void UpdateInteract(bool bInPack)
        {
            var mHeroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (mHeroSerial == null)
                return;

            // 从缓存获取武将的融合点交互信息;
            PubRecuitRecord mRecord = new PubRecuitRecord();
            // QueryData fills the new record from the cache before GetCardByIndex is used.
            mRecord.QueryData();

            mInteractTypeSerial = API.Serial.GetSerializer<InteractiveTypeSerializer>();
            if (mInteractTypeSerial != null)
            {
                PubRecuitCard card = mRecord.GetCardByIndex(mCardInfo.nIndex);
                if (card == null || card.cardStatus == CARD_STATUS.CARD_STATUS_DELETE)
                    return;

                // 获取武将融合点交互行为ID;
                string[] strInterActs = card.strInterAct.Split(';');
                ArrayList InterActList = new ArrayList();
                FiltItem(strInterActs, bInPack, ref InterActList);
                if (mInteractScroll != null)
                {
                    mInteractScroll.SetObjectsToFill(InterActList);
                    mInteractScroll.RefillCells();
                }
            }
            mRecord = null;
        }

        /// <summary>
        /// Does nothing while the panel service isn't running. The dialog is re-parsed only when
        /// strDialog changed; otherwise OnShowChat gets null and the chat stays unchanged. When a
        /// miss type is given, SayGoodbye adds the farewell whether or not the dialog changed. A
        /// favor of -1 means "use mnFavor".
        /// </summary>
        public void UpdateChat(int favor, CARD_MISS_TYPE missType = CARD_MISS_TYPE.NONE)
        {
            if (!API.UIService.StateRunning<PubInterActPanelService>())
                return;
            UpdateCapital();
            // 刷新选择交互项;

            var mHeroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (mHeroSerial == null)
                return;

            // 从缓存获取武将的融合点交互信息;
            PubRecuitRecord mRecord = new PubRecuitRecord();
            mRecord.QueryData();
            PubRecuitCard card = mRecord.GetCardByIndex(mCardInfo.nIndex);
            List<PubInterChat> arrPubInterChat = null;
            if (card != null)
            {
                // 刷新对话内容;
                if (mlastChatContent != card.strDialog)
                {
                    //刷新对话
                    arrPubInterChat = ParseDialog(card.strDialog, card.strConfig);
                }
            }

            OnShowChat(arrPubInterChat);
            mRecord = null;
            if (missType != CARD_MISS_TYPE.NONE)
            {
                SayGoodbye(favor, missType, card, arrPubInterChat);
            }
        }

        /// <summary>
        /// Ends the conversation. It deletes the card's saved random-choice record, cancels any
        /// pending "OnShowFullChat" line and queues the farewell NPC line. It then replaces the
        /// action list with one entry holding the player's farewell text, built with the
        /// three-argument InteractiveTypeInfoAdv constructor.
        /// </summary>
        private void SayGoodbye(int favor, CARD_MISS_TYPE missType, PubRecuitCard card, List<PubInterChat> pubinterChat)
        {
            if (missType != CARD_MISS_TYPE.NONE && card != null)
            {
                API.UIService.Get<PubInterActPanelService>().DeletePubChatFile(card.strConfig);
            }
            //计算成功、失败的离开对白，并添加到聊天框末尾
            if (missType != CARD_MISS_TYPE.NONE)
            {
                if (Helper.Timer.IsHaveTimer("OnShowFullChat"))
                {
                    Helper.Timer.DestroyTimer("OnShowFullChat");
                }
                // When UpdateChat didn't re-parse, this starts empty, so only the farewell line is
                // queued.
                List<PubInterChat> newPubInterChat = pubinterChat ?? new List<PubInterChat>();
                string name = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mGeneral.nCharacterSuitID));
                string InterType = string.Empty;
                bool bIsHeroCard = (mCardInfo.heroInfo.ItemType == (int)ItemType.Hero);
                //判断是否为武将


                string code = string.Empty;
                if (bIsHeroCard)
                {
                    if (mbInPack)
                    {
                        InterType = API.Text.GetUIString("UITavernHadHeroFavor");
                        code = "_02";
                    }
                    else
                    {
                        InterType = API.Text.GetUIString("UITavernNotHadHeroFavor");
                        code = "_01";
                    }
                }
                else
                {
                    if (mbInPack)
                    {
                        InterType = API.Text.GetUIString("UITavernHadSoldierFavor");
                        code = "_04";
                    }
                    else
                    {
                        InterType = API.Text.GetUIString("UITavernNotSoldierFavor");
                        code = "_03";
                    }
                }
                // Range(int, int) excludes its upper bound, so both picks are 1 to 3. The loop
                // re-rolls the player's pick until it differs from the NPC's; for example, NPC 2
                // and player 2 re-roll until the player gets 1 or 3.
                int randomCharacter = UnityEngine.Random.Range(1, 4);
                int randomPlayer = UnityEngine.Random.Range(1, 4);
                while (randomPlayer == randomCharacter)
                {
                    randomPlayer = UnityEngine.Random.Range(1, 4);
                }
                if (favor == -1)
                {
                    favor = mnFavor;
                }
                // ESCAPE uses the suffixed escape keys, formatted with the suit name, the favor
                // label and the favor value. Any other miss type uses "InterChatObtain_" with the
                // zero-padded pick, so 3 becomes "InterChatObtain_03".
                string strNPCInterAct = (missType == CARD_MISS_TYPE.ESCAPE) ? API.Text.GetUIString(string.Concat("InterChatNPCEscape", code), name, InterType, favor) : API.Text.GetUIString(string.Concat("InterChatObtain_", randomCharacter.ToString("D2")));
                string strPlayerInterAct = (missType == CARD_MISS_TYPE.ESCAPE) ? API.Text.GetUIString(string.Concat("InterChatPlayerEscape", code)) : API.Text.GetUIString(string.Concat("InterChatObtain_", randomPlayer.ToString("D2")));
                PubInterChat mLastInterAct = new PubInterChat(strNPCInterAct, true, mCardInfo.nIndex, 0, PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_NONE, false);
                mLastInterAct.heroIconPath = API.UITools.GetHeroPath(mGeneral.strID);
                mLastInterAct.nBotGap = 1;
                // OnShowChat had held the final parsed line back on "OnShowFullChat", and that
                // timer was just destroyed. The line is re-queued here after 1 to 1.5 s so it
                // isn't lost, and its bottom gap is cleared because the farewell becomes the last
                // line.
                if (newPubInterChat.Count > 0)
                {
                    newPubInterChat[newPubInterChat.Count - 1].nBotGap = 0;
                    DelayAddChatToEnd(newPubInterChat[newPubInterChat.Count - 1], UnityEngine.Random.Range(1f, 1.5f), "OnShowFullChat");
                }
                newPubInterChat.Add(mLastInterAct);
                // A separate timer name keeps this from cancelling the line queued above. The
                // 2-second delay exceeds the 1.5-second maximum, so the farewell arrives after it.
                DelayAddChatToEnd(mLastInterAct, 2, "OnShowSayGoodbyeTimer");

                var mLastInter = new List<InteractiveTypeInfoAdv>();
                InteractiveTypeInfoAdv adv = new InteractiveTypeInfoAdv(true, strPlayerInterAct, true);
                mLastInter.Add(adv);
                mInteractScroll.ClearCells(false);
                mInteractScroll.SetObjectsToFill(new ArrayList(mLastInter));
                mInteractScroll.RefillCells();
            }
        }

        /// <summary>
        /// Parses the dialog string. Entries are split on ';' with empty ones skipped, and each
        /// entry splits on ':' into nine fields: interId, taskType, taskId, state, favor, cardID,
        /// cardAmount, capitalType and capitalAmount. Empty optional fields keep their defaults.
        /// For example, "12:0::1:5:Exp1001:2::" gives interId 12, state 1, favor 5, cardID Exp1001
        /// and cardAmount 2. Fewer than nine fields throws IndexOutOfRangeException, and
        /// non-numeric text throws FormatException.
        /// </summary>
        private List<PubInteract> ParseInteractData(string strDialog)
        {
            List<PubInteract> _PubInteract = new List<PubInteract>();
            if (strDialog != string.Empty)
            {
                string[] strInteracts = strDialog.Split(';');
                for (int i = 0; i < strInteracts.Length; i++)
                {
                    if (strInteracts[i] == string.Empty)
                        continue;

                    string[] strInteract = strInteracts[i].Split(':');
                    PubInteract mPubInteract = new PubInteract();
                    mPubInteract.interId = int.Parse(strInteract[0]);
                    if (strInteract[1] != string.Empty)
                    {
                        mPubInteract.taskType = (TASK_TYPE)int.Parse(strInteract[1]);
                    }
                    if (strInteract[2] != string.Empty)
                    {
                        mPubInteract.taskId = int.Parse(strInteract[2]);
                    }
                    mPubInteract.state = (INTERACT_STATE)int.Parse(strInteract[3]);
                    if (strInteract[4] != string.Empty)
                    {
                        mPubInteract.favor = int.Parse(strInteract[4]);
                    }
                    mPubInteract.cardID = strInteract[5];
                    if (strInteract[6] == string.Empty)
                    {
                        mPubInteract.cardAmount = 0;
                    }
                    else
                    {
                        mPubInteract.cardAmount = int.Parse(strInteract[6]);
                    }
                    if (strInteract[7] != string.Empty)
                    {
                        mPubInteract.capitalType = (CapitalType)int.Parse(strInteract[7]);
                    }
                    if (strInteract[8] != string.Empty)
                    {
                        mPubInteract.capitalAmount = int.Parse(strInteract[8]);
                    }
                    _PubInteract.Add(mPubInteract);
                }
            }
            return _PubInteract;
        }

        /// <summary>
        /// Builds the full chat list: a player/NPC opening pair, then for each interaction a player
        /// line, an optional capital NPC line for op type 4, an optional accepted-task tip and
        /// usually an NPC response. It returns null when the panel or general service isn't
        /// running. Random picks are stored per card config and saved at the end, so reopening
        /// shows the same lines.
        /// </summary>
        private List<PubInterChat> ParseDialog(string strDialog, string strCardConfig = null)
        {
            // unix系统不允许窗口已经关闭时，报错。
            if (API.UIService.StateRunning<PubInterActPanelService>() == false || API.DataService.StateRunning<GeneralInfoService>() == false)
                return null;
            var mHeroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (mHeroSerial == null)
                return null;
            GeneralInfoService mGeneralSvr = API.DataService.Get<GeneralInfoService>();
            PubInterChatRandomRecode mPubInterChatRandomRecodeSvr = API.UIService.Get<PubInterActPanelService>().GetSecretList(strCardConfig);
            // Recorded before parsing, so UpdateChat won't parse this same string again.
            mlastChatContent = strDialog;
            List<PubInterChat> arrPubInterChat = new List<PubInterChat>();
            List<PubInteract> mPubInter = ParseInteractData(strDialog);

            string strInterAct = string.Empty;
            string strFavor = string.Empty;
            string strInstrumentItem = string.Empty;
            string strResource = string.Empty;
            string strSpecialNPC = string.Empty;
            string strTask = string.Empty;
            string strTaskResult = string.Empty;
            string talk = string.Empty;
            string inpackStr = string.Empty;

            // The "_InPack" suffix here follows IsHadByID, while the favor labels below follow
            // mbInPack.
            bool hasHero = mGeneralSvr.IsHadByID(mCardInfo.heroInfo.ID);
            if (hasHero)
            {
                inpackStr = "_InPack";
            }
            else
            {
                inpackStr = string.Empty;
            }

            //随机对话
            int randomBegin = UnityEngine.Random.Range(1, 5);
            if (mPubInterChatRandomRecodeSvr.beginConversationRandom != -1)
            {
                randomBegin = mPubInterChatRandomRecodeSvr.beginConversationRandom;
            }
            else
            {
                mPubInterChatRandomRecodeSvr.beginConversationRandom = randomBegin;
            }
            string player = API.Text.GetUIString(API.StringHelper.StringBuilder("InterActBeginPlayer_", randomBegin.ToString("D2")));
            string character = API.Text.GetUIString(API.StringHelper.StringBuilder("InterActBeginNPC_", randomBegin.ToString("D2")));
            arrPubInterChat.Add(new PubInterChat(player, false, mCardInfo.nIndex, 0, PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_NONE, false));
            PubInterChat pubInterChat = new PubInterChat(character, true, mCardInfo.nIndex, 0, PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_NONE, false);
            pubInterChat.heroIconPath = API.UITools.GetHeroPath(mGeneral.strID);
            arrPubInterChat.Add(pubInterChat);

            for (int i = 0; i < mPubInter.Count; i++)
            {
                bool bShowInter = true;   // 是否显示交互按钮;
                strInterAct = string.Empty;
                strFavor = string.Empty;
                strInstrumentItem = string.Empty;
                strResource = string.Empty;
                strSpecialNPC = string.Empty;
                strTask = string.Empty;
                strTaskResult = string.Empty;
                talk = string.Empty;
                string wujiangname = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mGeneral.nCharacterSuitID));

                // 构造交互内容;
                InteractiveTypeInfo interInfo = mInteractTypeSerial.GetInterActTypeByType(mPubInter[i].interId);
                // 行为;
                strInterAct = API.Text.GetUIString(API.StringHelper.StringBuilder(interInfo.Desc, inpackStr));
                // Only the colour tail is cut here. Unlike InterActCell, this doesn't also trim at
                // "（".
                int colorPos = strInterAct.IndexOf("<colo");
                if (colorPos != -1)
                {
                    strInterAct = strInterAct.Remove(colorPos, strInterAct.Length - colorPos);
                }
                // This is the task branch, taken when the interaction has a task id and
                // TaskDataService runs. A known task shows its name plus a progress count, and an
                // unknown one falls back to text carrying the raw id.
                if (mPubInter[i].taskId != 0 && API.DataService.StateRunning<TaskDataService>())
                {
                    TaskDataService mTaskSvr = API.DataService.Get<TaskDataService>();
                    TaskData query = mTaskSvr.QueryTask(mPubInter[i].taskId);
                    if (query != null)
                    {
                        strTask = API.StringHelper.StringBuilder(API.Text.GetUIString(API.StringHelper.StringBuilder("PubTask_", query.TaskID)), API.Text.GetUIString("PubTaskProgress", query.CurrentProgress, query.TotalProgress));
                    }
                    else
                    {
                        strTask = API.StringHelper.StringBuilder("taskTest: ", mPubInter[i].taskId.ToString());
                    }

                    //交互任务NPC聊天
                    int randomInter = UnityEngine.Random.Range(1, 4);

                    if (mPubInterChatRandomRecodeSvr.randomDic.ContainsKey(i))
                    {
                        randomInter = mPubInterChatRandomRecodeSvr.randomDic[i];
                    }
                    else
                    {
                        mPubInterChatRandomRecodeSvr.randomDic.Add(i, randomInter);
                    }

                    // A task that has only started hides the action panel for this iteration and
                    // shows the task prompt line.
                    if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_START)
                    {
                        strTaskResult = API.Text.GetUIString(string.Concat("InterChatTask_", randomInter.ToString("D2")));
                        bShowInter = false;
                    }
                    else if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_ACCEPT)
                    {
                        strTaskResult = API.Text.GetUIString(string.Concat("PubTaskRefuse", randomInter.ToString("D2")));
                    }
                    else if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_REFUSE)
                    {
                        strTaskResult = API.Text.GetUIString(string.Concat("PubTaskAccept", randomInter.ToString("D2")));
                    }
                }
                else
                {
                    // 融合点;
                    string heroInfo = string.Empty;
                    bool bIsHeroCard = (mCardInfo.heroInfo.ItemType == (int)ItemType.Hero);
                    if (bIsHeroCard)
                    {
                        if (mbInPack)
                        {
                            heroInfo = API.Text.GetUIString("UITavernHadHeroFavor");
                        }
                        else
                        {
                            heroInfo = API.Text.GetUIString("UITavernNotHadHeroFavor");
                        }
                    }
                    else
                    {
                        if (mbInPack)
                        {
                            heroInfo = API.Text.GetUIString("UITavernHadSoldierFavor");
                        }
                        else
                        {
                            heroInfo = API.Text.GetUIString("UITavernNotSoldierFavor");
                        }
                    }

                    string strDesc = API.StringHelper.StringBuilder(interInfo.Desc, inpackStr);

                    if (mPubInter[i].favor <= 4)
                    {
                        strFavor = API.Text.GetUIString(strDesc.Replace("_Desc", "H1_Desc"), "<color=#F5F5F5>", wujiangname, heroInfo, mPubInter[i].favor);
                    }
                    else if (mPubInter[i].favor <= 9)
                    {
                        strFavor = API.Text.GetUIString(strDesc.Replace("_Desc", "H1_Desc"), "<color=#32CD32>", wujiangname, heroInfo, mPubInter[i].favor);
                    }
                    else if (mPubInter[i].favor <= 14)
                    {
                        strFavor = API.Text.GetUIString(strDesc.Replace("_Desc", "H1_Desc"), "<color=#00BFFF>", wujiangname, heroInfo, mPubInter[i].favor);
                    }
                    else if (mPubInter[i].favor <= 19)
                    {
                        strFavor = API.Text.GetUIString(strDesc.Replace("_Desc", "H1_Desc"), "<color=#FF00FF>", wujiangname, heroInfo, mPubInter[i].favor);
                    }
                    else
                    {
                        strFavor = API.Text.GetUIString(strDesc.Replace("_Desc", "H1_Desc"), "<color=#FFA500>", wujiangname, heroInfo, mPubInter[i].favor);
                    }
                }

                // Money-for-money in START state builds one row per entry of the parent's
                // SubInteractList, where the first ':' field is the sub type id. It checks each
                // against the current balance and replaces the action list that UpdateInteract
                // built.
                int type = interInfo.InterActOpType;
                if (type == (int)PubRecruitPanelService.INTERACT_OPTYPE.INTERACT_MONEY_FOR_MONEY)
                {
                    if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_START && API.DataService.StateRunning<CapitalService>())
                    {
                        CapitalService mCapitalService = API.DataService.Get<CapitalService>();
                        List<InteractiveTypeInfoAdv> arrInterInfo = new List<InteractiveTypeInfoAdv>();
                        string[] subInteractList = interInfo.SubInteractList.Split(';');
                        for (int k = 0; k < subInteractList.Length; k++)
                        {
                            string[] subInterActs = subInteractList[k].Split(':');
                            InteractiveTypeInfo subInterInfo = mInteractTypeSerial.GetInterActTypeByType(int.Parse(subInterActs[0]));
                            bool bEnoughMoney = true;
                            // Silver is tested against the silver cost and copper against the copper
                            // cost, the same pairing FiltItem uses.
                            if (subInterInfo.Consume.ItemName == (int)CapitalType.CAPITAL_SILVER && subInterInfo.Consume.ItemVaule > mCapitalService.Silver)
                            {
                                bEnoughMoney = false;
                            }
                            if (subInterInfo.Consume.ItemName == (int)CapitalType.CAPITAL_COPPRE && subInterInfo.Consume.ItemVaule > mCapitalService.Copprer)
                            {
                                bEnoughMoney = false;
                            }

                            var interEvent = new InteractiveTypeInfoAdv(interInfo, hasHero, bEnoughMoney);
                            interEvent.mSubInter = subInterInfo;
                            arrInterInfo.Add(interEvent);
                        }
                        mInteractScroll.ClearCells(false);
                        mInteractScroll.SetObjectsToFill(new ArrayList(arrInterInfo));
                        mInteractScroll.RefillCells();
                    }
                    else if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_ACCEPT)
                    {
                        InteractiveTypeInfo typeInfo = mInteractTypeSerial.GetInterActTypeByType((int)mPubInter[i].taskType);
                        if (typeInfo != null)
                        {
                            string[] strReward = typeInfo.SubInteractList.Split(';');
                            // iOS平台为嵌入式系统，禁止动态代码生成。C#代码中 new 【AOT编码保留的类型】的【数组或泛型集合】来保证不被裁剪。
                            // 例：3个类T、A、B，其中A、B有公共方法T *，数组类型T inst[]若仅被赋值A、B的实例，则执行inst[n].*()会导致ExecutionEngineException。通过new一下数组T inst[]，则不会出现该问题。
                            InteractiveTypeInfo[] arrInstTypeInfo = new InteractiveTypeInfo[strReward.Length];
                            int[] arrCapitalAmount = new int[strReward.Length];

                            for (int j = 0; j < strReward.Length; j++)
                            {
                                string[] subInterActs = strReward[j].Split(':');
                                InteractiveTypeInfo subInterInfo = mInteractTypeSerial.GetInterActTypeByType(int.Parse(subInterActs[0]));

                                arrInstTypeInfo[j] = subInterInfo;

                                if (subInterInfo.RewardMoney == string.Empty)
                                {
                                    arrCapitalAmount[j] = 0;
                                }
                                else
                                {
                                    string[] arrReward = subInterInfo.RewardMoney.Split(':');
                                    arrCapitalAmount[j] = int.Parse(arrReward[1]);
                                }
                            }

                            for (int j = 0; j < arrCapitalAmount.Length; j++)
                            {
                                if (mPubInter[i].capitalAmount <= arrCapitalAmount[j])
                                {
                                    strResource = API.Text.GetUIString(API.StringHelper.StringBuilder(arrInstTypeInfo[j].Desc, inpackStr));
                                    break;
                                }
                            }

                            // Positive favor appends a coloured favor note, using the same bands
                            // as the fusion branch but the fixed "InterActSpecialFavor_Desc" key.
                            if (mPubInter[i].favor > 0)
                            {
                                string tempHeroInfo;
                                bool bIsHeroCard = (mCardInfo.heroInfo.ItemType == (int)ItemType.Hero);
                                if (bIsHeroCard)
                                {
                                    if (mbInPack)
                                    {
                                        tempHeroInfo = API.Text.GetUIString("UITavernHadHeroFavor");
                                    }
                                    else
                                    {
                                        tempHeroInfo = API.Text.GetUIString("UITavernNotHadHeroFavor");
                                    }
                                }
                                else
                                {
                                    if (mbInPack)
                                    {
                                        tempHeroInfo = API.Text.GetUIString("UITavernHadSoldierFavor");
                                    }
                                    else
                                    {
                                        tempHeroInfo = API.Text.GetUIString("UITavernNotSoldierFavor");
                                    }
                                }

                                string tempFavor = string.Empty;
                                if (mPubInter[i].favor <= 4)
                                {
                                    tempFavor = API.Text.GetUIString("InterActSpecialFavor_Desc", "<color=#F5F5F5>", tempHeroInfo, mPubInter[i].favor);
                                }
                                else if (mPubInter[i].favor <= 9)
                                {
                                    tempFavor = API.Text.GetUIString("InterActSpecialFavor_Desc", "<color=#32CD32>", tempHeroInfo, mPubInter[i].favor);
                                }
                                else if (mPubInter[i].favor <= 14)
                                {
                                    tempFavor = API.Text.GetUIString("InterActSpecialFavor_Desc", "<color=#00BFFF>", tempHeroInfo, mPubInter[i].favor);
                                }
                                else if (mPubInter[i].favor <= 19)
                                {
                                    tempFavor = API.Text.GetUIString("InterActSpecialFavor_Desc", "<color=#FF00FF>", tempHeroInfo, mPubInter[i].favor);
                                }
                                else
                                {
                                    tempFavor = API.Text.GetUIString("InterActSpecialFavor_Desc", "<color=#FFA500>", tempHeroInfo, mPubInter[i].favor);
                                }

                                strResource = API.StringHelper.StringBuilder(strResource, tempFavor);
                            }
                        }
                    }
                }

                // 计算物品;
                switch (mPubInter[i].cardID)
                {
                    case "Exp1001":         // 木雕
                        strInstrumentItem = "InterChatGift_01";
                        break;
                    case "Exp1002":         // 雕花
                        strInstrumentItem = "InterChatGift_02";
                        break;
                    case "Skill1001":       // 泥人
                    case "Exp1003":
                        strInstrumentItem = "InterChatGift_03";
                        break;
                    case "Skill1002":       // 泥偶
                    case "Exp1004":
                        strInstrumentItem = "InterChatGift_04";
                        break;
                    case "Skill1003":       // 泥俑
                    case "Exp1005":
                        strInstrumentItem = "InterChatGift_05";
                        break;
                    default:
                        break;
                }

                // 计算礼物;
                if (mPubInter[i].cardAmount > 0)
                {
                    HeroInfo mHeroInfo = mHeroSerial.GetHeroInfoByHeroId(mPubInter[i].cardID);
                    if (mHeroInfo != null)
                    {
                        strSpecialNPC = API.Text.GetUIString(strInstrumentItem, mPubInter[i].cardAmount, API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mHeroInfo.CharacterSuitID)));
                    }
                }

                // Set on every iteration, so the panel ends up shown or hidden according to the
                // last interaction.
                mActions.SetActive(bShowInter);
                if (strTask != string.Empty)
                {
                    talk = strTask;
                }
                else
                {
                    talk = strInterAct;
                }
                // For both money-for-money op types, strResource keeps whatever the accepted-task
                // branch built. Other types join the task result, the favor text and the gift
                // text.
                if (type != (int)PubRecruitPanelService.INTERACT_OPTYPE.INTERACT_MONEY_FOR_MONEY && type != (int)PubRecruitPanelService.INTERACT_OPTYPE.INTERACT_SUB_MONEY_FOR_MONEY)
                {
                    strResource = API.StringHelper.StringBuilder(strTaskResult, strFavor, strSpecialNPC);
                }
                // Lines created with false are the player's side. Lines created with true are the
                // NPC's and get the hero icon path.
                PubInterChat specialNPC = new PubInterChat(talk, false, mCardInfo.nIndex, mPubInter[i].interId, mPubInter[i].state, false);
                arrPubInterChat.Add(specialNPC);

                // Op type 4 adds a random capital remark from the NPC. Its pick shares the
                // randomDic key i with the task pick above.
                if (interInfo.InterActOpType == 4)
                {
                    int randomCapital = UnityEngine.Random.Range(1, 5);

                    if (mPubInterChatRandomRecodeSvr.randomDic.ContainsKey(i))
                    {
                        randomCapital = mPubInterChatRandomRecodeSvr.randomDic[i];
                    }
                    else
                    {
                        mPubInterChatRandomRecodeSvr.randomDic.Add(i, randomCapital);
                    }

                    string egCapitalInterCharacter = API.Text.GetUIString(string.Concat("InterChatCapital_", randomCapital.ToString("D2")));
                    PubInterChat egCapitalInterChar = new PubInterChat(egCapitalInterCharacter, true, mCardInfo.nIndex, mPubInter[i].interId, mPubInter[i].state, false);
                    egCapitalInterChar.heroIconPath = API.UITools.GetHeroPath(mGeneral.strID);
                    egCapitalInterChar.nBotGap = 1;
                    arrPubInterChat.Add(egCapitalInterChar);
                }

                // 特殊融合点处理;
                if (mPubInter[i].state == PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_ACCEPT && (int)mPubInter[i].taskType != 0)
                {
                    InteractiveTypeInfo typeInfo = mInteractTypeSerial.GetInterActTypeByType((int)mPubInter[i].taskType);
                    if (typeInfo != null)
                    {
                        PubInterChat specialNPCTip = new PubInterChat(API.Text.GetUIString(API.StringHelper.StringBuilder(typeInfo.Desc, inpackStr)), false, mCardInfo.nIndex, mPubInter[i].interId, mPubInter[i].state, false);
                        arrPubInterChat.Add(specialNPCTip);
                    }
                }

                // The NPC response is skipped only for money-for-money in START state, where the
                // choice rows take its place. Whichever line ends the last interaction gets
                // nBotGap 1.
                if (type != (int)PubRecruitPanelService.INTERACT_OPTYPE.INTERACT_MONEY_FOR_MONEY || mPubInter[i].state != PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_START)
                {
                    PubInterChat heroChat = new PubInterChat(strResource, true, mCardInfo.nIndex, mPubInter[i].interId, mPubInter[i].state, false);
                    heroChat.heroIconPath = API.UITools.GetHeroPath(mGeneral.strID);
                    if (i == mPubInter.Count - 1)
                        heroChat.nBotGap = 1;
                    arrPubInterChat.Add(heroChat);
                }
                else
                {
                    if (i == mPubInter.Count - 1)
                        specialNPC.nBotGap = 1;
                }
            }

            // Persists any new random picks so the next parse of this card repeats them.
            API.UIService.Get<PubInterActPanelService>().SaveSecretList(mPubInterChatRandomRecodeSvr);

            return arrPubInterChat;
        }

        /// <summary>
        /// Needs at least two lines. Both final lines get the frame style. All but the last are
        /// shown at once and scrolled to the end, and the last arrives after 0.8–1.3 s through the
        /// "OnShowFullChat" timer. For example, six lines show five immediately and the sixth
        /// later.
        /// </summary>
        private void OnShowChat(List<PubInterChat> pubInterChat)
        {
            if (pubInterChat == null || pubInterChat.Count < 2)
            {
                return;
            }
            pubInterChat[pubInterChat.Count - 2].bFrameStyle = true;
            pubInterChat[pubInterChat.Count - 1].bFrameStyle = true;
            ArrayList chats = new ArrayList(pubInterChat);
            if (chats.Count > 0)
            {
                chats.RemoveAt(chats.Count - 1);
            }
            mChatScroll.SetObjectsToFill(new ArrayList(chats));
            mChatScroll.RefillCellsFromEnd();
            DelayAddChatToEnd(pubInterChat[pubInterChat.Count - 1], UnityEngine.Random.Range(0.8f, 1.3f), "OnShowFullChat");
        }

        /// <summary>
        /// 添加新的对白，并延时一段时间填补在列表尾部
        /// </summary>
        /// <param name="chatData"></param>
        /// <param name="delaySec"></param>
        /// <param name="timer"></param>
        private void DelayAddChatToEnd(PubInterChat chatData, float delaySec = 1.0f, string timer = "OnShowFullChat")
        {
            if (chatData == null)
            {
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(chatData);
            if (Helper.Timer.IsHaveTimer(timer))
            {
                Helper.Timer.DestroyTimer(timer);
            }
            Helper.Timer.CreateNormalTimer(timer, delaySec, OnShowChatToEndTimerEvent, var);
        }

        /// <summary>
        /// Timer callback. It appends the stored line and scrolls to the end, and ignores an empty
        /// store or slot.
        /// </summary>
        private void OnShowChatToEndTimerEvent(VarStore varStore)
        {
            if (varStore == null)
            {
                return;
            }
            object pubChatObj = varStore.GetObject(0);
            if (pubChatObj == null)
            {
                return;
            }
            if (mChatScroll != null)
            {
                mChatScroll.AddSingleItemAtEnd(pubChatObj);
                mChatScroll.RefillCellsFromEnd();
            }
        }

        /// <summary>
        /// Turns each "type[:capital:prompt]" entry into a row. The type parses with a fallback of
        /// 0, and types that don't resolve are skipped. Copper and silver costs mark the row short
        /// when the balance is below the cost; for example, 80 copper against a cost of 100 is
        /// short and shows red. Nothing is added unless CapitalService runs.
        /// </summary>
        private void FiltItem(string[] strInterActs, bool bInPack, ref ArrayList InterActList)
        {
            if (strInterActs == null || strInterActs.Length <= 0 || API.DataService.StateRunning<CapitalService>() == false)
            {
                return;
            }

            CapitalService mCapitalService = API.DataService.Get<CapitalService>();

            for (int i = 0; i < strInterActs.Length; i++)
            {
                string[] strType = strInterActs[i].Split(':');

                int InterActType = 0;
                string strCapital = string.Empty;
                string strPrompt = string.Empty;

                if (strType.Length > 0)
                {
                    InterActType = API.Tools.IntParse(strType[0], 0);
                    if (strType.Length >= 3)
                    {
                        strCapital = strType[1];
                        strPrompt = strType[2];
                    }

                    InteractiveTypeInfo info = mInteractTypeSerial.GetInterActTypeByType(InterActType);
                    if (info == null)
                    {
                        continue;
                    }

                    InteractiveTypeInfoAdv interAdv = new InteractiveTypeInfoAdv(info, bInPack, true);

                    if (info.Consume.ItemName == (int)CapitalType.CAPITAL_COPPRE) // 铜钱
                    {
                        if (mCapitalService.Copprer < info.Consume.ItemVaule)
                        {
                            interAdv.bEnoughMoney = false;
                        }
                        InterActList.Add(interAdv);
                    }
                    else if (info.Consume.ItemName == (int)CapitalType.CAPITAL_SILVER) // 银两
                    {
                        if (mCapitalService.Silver < info.Consume.ItemVaule)
                        {
                            interAdv.bEnoughMoney = false;
                        }
                        InterActList.Add(interAdv);
                    }
                    else   // 免费的交互
                    {
                        InterActList.Add(interAdv);
                    }
                }
            }
        }

        /// <summary>
        /// Scans all heroes for the first Arms item sharing the card's suit id and writes its id to
        /// tempID. It returns the player's amount of that item, or 0. tempID is written only on a
        /// match, so the caller's empty default survives otherwise.
        /// </summary>
        private int GetHeroUpgradeCount(ref string tempID)
        {
            // 获取自己已有的武将数量 + 碎片数量;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();

                // 判断碎片武将是否已经获得;
                foreach (HeroInfo info in serializer.mHeros)
                {
                    if (info.CharacterSuitID.Equals(mCardInfo.heroInfo.CharacterSuitID) && info.ItemType == (int)ItemType.Arms)
                    {
                        tempID = info.ID;
                        break;
                    }
                }

                if (string.IsNullOrEmpty(tempID) == false)
                {
                    if (API.DataService.StateRunning<MaterialInfoService>())
                    {
                        MaterialCard armsQuery = API.DataService.Get<MaterialInfoService>().GetMaterialCard(tempID);
                        if (armsQuery != null)
                        {
                            return armsQuery.nAmount;
                        }
                    }
                }
            }

            return 0;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Cancels the pending full-chat line and unhooks every listener added in OnStart and in
        /// the photo callback. The scrolls are cleared before their references are dropped.
        /// </summary>
        public override void OnDestroy()
        {
            Helper.Timer.DestroyTimer("OnShowFullChat");
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mChatScroll != null)
            {
                mChatScroll.ClearCells();
                mChatScroll.RemoveEventListeners();
                mChatScroll = null;
            }

            if (mInteractScroll != null)
            {
                mInteractScroll.ClearCells(false);
                mInteractScroll.RemoveEventListeners();
                mInteractScroll = null;
            }

            if (mHeroRect != null)
            {
                mHeroRect.ClearCells(false);
                mHeroRect.RemoveEventListeners();
                mHeroRect = null;
            }

            if (mHeroCardPhoto != null && mHeroCardPhoto.OnClickPhotoEvent != null)
            {
                mHeroCardPhoto.OnClickPhotoEvent.RemoveListener(OnClickBtnCheckHandler);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Only the label changes: UIRecruit021 for hero cards and UIRecruit042 otherwise. OnStart
        /// leaves the button itself hidden.
        /// </summary>
        private void SetBtnCheckVisible(bool bVisible)
        {
            if (mCheckBtnTex != null)
            {
                mCheckBtnTex.text = API.Text.GetUIString(bVisible ? "UIRecruit021" : "UIRecruit042");
            }
        }

        /// <summary>
        /// The favor fields are updated before the index check, so a result for another card still
        /// changes mnFavor and mnPreFavor. Only a matching index redraws the bar.
        /// </summary>
        public void OnInterActResult(int nIndex, int nFavor, int nResultType)
        {
            mnPreFavor = mnFavor;
            mnFavor = nFavor;
            if (nIndex != mCardInfo.nIndex)
            {
                return;
            }
            SetFavorPart(nFavor);
        }

        /// <summary>
        /// Multiplying by 1f forces float division, so 30 of a maximum 120 fills 0.25 rather than
        /// the integer result 0. The label shows favor over maximum.
        /// </summary>
        private void SetFavorPart(int favor)
        {
            PlayEffect(favor);

            float fillMount = favor * 1f / mCardInfo.heroInfo.MaxFavor;
            mFavorNum.text = API.Text.GetUIString("UIRecruit008", favor, mCardInfo.heroInfo.MaxFavor);
            mFavorSlider.value = fillMount;
        }

        /// <summary>
        /// Triggered by clicking the card photo. Hero cards send a fresh General built from the
        /// card's own HeroInfo with 1 as ON_CLICK_CHECK. Soldier cards send SoldierLvType with 1 as
        /// ON_CLICK_SOLDIER.
        /// </summary>
        private void OnClickBtnCheckHandler()
        {
            if (mCardInfo != null)
            {
                bool heroCard = mCardInfo.heroInfo.ItemType == (int)ItemType.Hero;
                if (heroCard)
                {
                    // 播放音效
                    API.Sound.PlayUIAudio("UI_Taven_HeroClick");

                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddObject(new General(mCardInfo.heroInfo, true, 1, 0));
                    vars.AddInt(1);
                    DispatchEvent(new UIEvent(ON_CLICK_CHECK, vars));
                }
                else
                {
                    // 播放音效
                    API.Sound.PlayUIAudio("UI_Taven_SoliderClick");

                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddInt(mCardInfo.heroInfo.SoldierLvType);
                    vars.AddInt(1);
                    DispatchEvent(new UIEvent(ON_CLICK_SOLDIER, vars));
                }
            }

        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Repacks the row payload as the send type, the card index and the interaction type, and
        /// keeps the row text in mPreInterContent. A rare card (nColor above 4) that the player has
        /// none of, per GetCount, and that hasn't been prompted yet gets a confirm box first.
        /// Otherwise the packet is dispatched at once.
        /// </summary>
        private void OnClickInterActHandler(BubbleEventBase bEvent)
        {
            UIEvent ui = bEvent as UIEvent;
            if (ui != null && ui.data != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt((int)CARD_SEND_TYPE.CARD_SEND_INTERACT);
                var.AddInt(mCardInfo.nIndex);
                var.AddInt(ui.data.GetInt(0));

                mPreInterContent = ui.data.GetString(1);
                int paywayType = ui.data.GetInt(2);
                // The confirm box appears once per card id while the process lives, because the
                // list is static and outlives this panel. The id is stored when the box opens, so
                // cancelling also suppresses later prompts. Silver-paid interactions skip the prompt
                // here.
                if (paywayType != (int)CapitalType.CAPITAL_SILVER && mGeneral != null && mGeneral.nColor > 4 && GetCount() == 0 && !rareHeroTipList.Contains(mGeneral.strID))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_RareHeroTip"), MessageBoxType.OK_CANCEL, OnSureInterAct, var);
                    if (!rareHeroTipList.Contains(mGeneral.strID))
                    {
                        rareHeroTipList.Add(mGeneral.strID);
                    }
                }
                else
                {
                    DispatchEvent(new UIEvent(ON_CLICK_INTERACT, var));
                }
            }
        }

        /// <summary>
        /// 确认消耗资源交互
        /// </summary>
        /// <param name="var"></param>
        private void OnSureInterAct(VarStore var)
        {
            // Passed to ShowMsgBox as its callback. It dispatches the prepared packet unchanged
            // and records the card id.
            if (var == null)
            {
                return;
            }
            DispatchEvent(new UIEvent(ON_CLICK_INTERACT, var));
            if (!rareHeroTipList.Contains(mGeneral.strID))
            {
                rareHeroTipList.Add(mGeneral.strID);
            }
        }

        /// <summary>
        /// Packet layout: the random send type, the card index, the parent type and the sub type.
        /// It is dispatched under ON_CLICK_INTERACT like a normal interaction, and the rare-card
        /// prompt applies whatever the currency.
        /// </summary>
        private void OnClickInterRandomHandler(BubbleEventBase bEvent)
        {
            UIEvent ui = bEvent as UIEvent;
            if (ui != null && ui.data != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt((int)CARD_SEND_TYPE.CARD_SEND_INTERACT_RANDOM);
                var.AddInt(mCardInfo.nIndex);
                var.AddInt(ui.data.GetInt(0));
                var.AddInt(ui.data.GetInt(1));

                mPreInterContent = ui.data.GetString(2);
                if (mGeneral != null && mGeneral.nColor > 4 && GetCount() == 0 && !rareHeroTipList.Contains(mGeneral.strID))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_RareHeroTip"), MessageBoxType.OK_CANCEL, OnSureInterAct, var);
                    if (!rareHeroTipList.Contains(mGeneral.strID))
                    {
                        rareHeroTipList.Add(mGeneral.strID);
                    }
                }
                else
                {
                    DispatchEvent(new UIEvent(ON_CLICK_INTERACT, var));
                }
            }
        }

        /// <summary>
        /// A click on the miss row closes the panel, the same as the close button.
        /// </summary>
        private void OnClickStopInterHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Loads the photo prefab asynchronously. Every completed load puts a new instance under
        /// the Card transform.
        /// </summary>
        private void LoadHeroCardPhoto()
        {
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroCardPhotoInter"), OnLoadHeroCardPhotoComplete);
        }

        /// <summary>
        /// The instance is reset to the parent's origin with identity rotation and unit scale
        /// before the HeroCardPhoto component is added. Its click event opens the check flow.
        /// </summary>
        private void OnLoadHeroCardPhotoComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            var oAssetPrefab = oAsset as GameObject;
            if (oAssetPrefab != null && mCardParent != null)
            {
                var oItemPrefab = Helper.Asset.Instantiate(oAssetPrefab) as GameObject;
                oItemPrefab.transform.SetParent(mCardParent);
                oItemPrefab.transform.localRotation = Quaternion.identity;
                oItemPrefab.transform.localPosition = Vector3.zero;
                oItemPrefab.transform.localScale = Vector3.one;
                mHeroCardPhoto = oItemPrefab.AddComponent<HeroCardPhoto>();
                mHeroCardPhoto.OnClickPhotoEvent.AddListener(OnClickBtnCheckHandler);
                InitHeroCardPhoto();
            }
        }

        /// <summary>
        /// Runs only when both the photo and the card data exist, and draws mGeneral in the tavern
        /// recruit style.
        /// </summary>
        private void InitHeroCardPhoto()
        {
            if (mHeroCardPhoto != null && mCardInfo != null)
            {
                mHeroCardPhoto.Init();
                mHeroCardPhoto.InitData(mGeneral, HeroCardPhoto.Type.PUB_RECRUIT, false);
            }
        }

        /// <summary>
        /// Opens the hero card info panel for the clicked general, passing 0 in the second slot.
        /// Events without data are ignored.
        /// </summary>
        private void OnClickHero(BubbleEventBase bEvent)
        {
            UIEvent ui = bEvent as UIEvent;
            if (ui.data == null || ui.data.GetCount() == 0)
            {
                return;
            }
            var general = ui.data.GetObject(0) as General;
            if (general != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(general);
                var.AddInt(0);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(var);
            }
        }
    }
}
