/*
 * Drives a floating head marker for a city character, which can be a task icon, a name-and-level
 * tag or a hero portrait, chosen by the character type read first from the store passed to OnShow.
 * OnStart must run before anything else: it looks up the child widgets by fixed paths, wires the
 * buttons, subscribes to red-point and view-distance events and applies the current scale. Each
 * non-empty OnShow hides the task, tag and portrait roots, reads that type's values in a fixed
 * order and shows the matching root. It then refreshes the state icon's sprite and whether the
 * icon is shown. Clicks go out through the callbacks stored by RegisterCallBack, and Destroy
 * clears those callbacks, unsubscribes the events and detaches the button listeners.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization;
using Civilization.GameLogic.UI;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Head marker built on BaseHeadItem; the constructor only forwards its arguments to the base,
    /// and every widget lookup waits for OnStart.
    /// </summary>
    public class CharacterHeadItem : BaseHeadItem
    {
        /// <summary>
        /// Overwritten by the first int of every non-empty OnShow store; the red-point code uses it
        /// to decide which events concern this item.
        /// </summary>
        public CharacterType characterType;

        /// <summary>
        /// Handler shared by the state icon, the name tag and the portrait, which all report the
        /// current characterType and NpcID.
        /// </summary>
        public delegate void OnCharacterHeadlick(CharacterType characterType, int NpcID);

        /// <summary>
        /// Set by each OnShow branch and reset to -1 by Destroy; it is also the key for the
        /// state-icon and challenge-config lookups.
        /// </summary>
        private int NpcID;

        //点击角色click
        private OnCharacterHeadlick mHeadClick;

        // 红点图标
        private GameObject mIconRoot;
        /// <summary>
        /// Button on the state icon; InitIcon swaps its sprite, while its parent mIconRoot is what
        /// the red-point code shows or hides.
        /// </summary>
        private CButton mIcon;
        /// <summary>
        /// Both uses check this for null first, so a prefab without the animated node still works,
        /// just without the delay and scaling.
        /// </summary>
        private NcUICurveAnimation ncUICurve;

        /// 点击任务
        private CButton button;

        //点击任务签到单个事件
        public delegate void OnTaskNpcClick(int mNpcID, int mTaskID, int Row);
        /// <summary>
        /// Optional second callback, fired only by the task icon and only while HaskTask is true.
        /// </summary>
        private OnTaskNpcClick mItemClick;

        /// <summary>
        /// Read only in the TaskNpc branch of OnShow and handed back through mItemClick together
        /// with TaskRow.
        /// </summary>
        private int TaskID;

        private int TaskRow;

        /// <summary>
        /// Read from the store for TaskNpc items; it both decides whether the task button is shown
        /// and gates OnClickItem.
        /// </summary>
        private bool HaskTask = false;
        // 任务
        private GameObject mTaskRoot;
        // 解锁角色
        private GameObject mUnLockRoot;
        private CText mUnLockNpcName;
        private CText mUnLockNpcLevel;
        private CButton mUnLockHeadBtn;
        //布营角色
        private GameObject mFormationRoot;
        /// <summary>
        /// Portrait whose texture is set from a path string in the Formation and Transfer branches
        /// of OnShow.
        /// </summary>
        private CPhotoImage HeadIcon;
        private CText mHeroName;
        private CButton mFormationBtn;

        public CharacterHeadItem(RectTransform go,Canvas canvas,Transform trans,Vector3 offset) : base(go,canvas, trans, offset)
        {

        }

        public override void  OnStart()
        {
            base.OnStart();
            // All lookups below resolve their paths relative to mRoot, so renaming a child in the
            // prefab needs the matching path changed here.
            mIconRoot = API.UITools.GetChild("Ani_UI_1/T/HeadIconBg", mRoot.gameObject);
            ncUICurve = API.UITools.GetChild<NcUICurveAnimation>("Ani_UI_1/T", mRoot.gameObject);
            mIcon = API.UITools.GetChild<CButton>("Ani_UI_1/T/HeadIconBg/Icon", mRoot.gameObject);
            mIcon.onClick.AddListener(OnHeadIconClickHandler);
            // The state icon starts hidden; only InitRedPoint or a red-point event shows it.
            mIconRoot.gameObject.SetActive(false);
            //任务 
            mTaskRoot = API.UITools.GetChild("Task", mRoot.gameObject);
            button = API.UITools.GetChild<CButton> ("Task/TaskIcon",mRoot.gameObject);
            // Wrapped in a UnityAction; Destroy removes a new wrapper over the same method, which
            // compares equal because the target and method match.
            button.onClick.AddListener(new UnityAction(OnClickItem));

              // 解锁角色
            mUnLockRoot = API.UITools.GetChild("UnLock", mRoot.gameObject);
            mUnLockNpcName = API.UITools.GetChild<CText> ("UnLock/Name/Name",mRoot.gameObject);
            mUnLockNpcLevel = API.UITools.GetChild<CText> ("UnLock/Level/Level",mRoot.gameObject);
            mUnLockHeadBtn = API.UITools.GetChild<CButton> ("UnLock/Name", mRoot.gameObject);
            mUnLockHeadBtn.onClick.AddListener(new UnityAction(OnClickUnLockHead));

            mFormationRoot = API.UITools.GetChild("Formation", mRoot.gameObject);
            HeadIcon = API.UITools.GetChild<CPhotoImage>("Formation/HeadBG/Mask/HeadIcon", mRoot.gameObject);
            mHeroName = API.UITools.GetChild<CText>("Formation/Name/Name", mRoot.gameObject);
            // The whole Formation root is the button, so a click anywhere on the portrait reports
            // the head click.
            mFormationBtn = API.UITools.GetChild<CButton>("Formation", mRoot.gameObject);
            mFormationBtn.onClick.AddListener(OnClickFormationHanlder);
             // 设置第一层级
            SetFirst();
            //添加事件
            API.Event.Add(Launch.Event.EventDefine.OnRedPointChange,OnRedPointChange);
            // Both handlers are removed in Destroy; the second event is used here only to rescale
            // the animated node.
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_4,OnInnerViewChange);
            //动画实例话时间
            if(ncUICurve != null)
            {
                // The int overload of Random.Range excludes the upper bound, so the delay runs
                // from 0 to 0.999 seconds in steps of 0.001; a roll of 437 gives 0.437. This
                // shifts each head's curve animation by a different amount.
                ncUICurve.m_fDelayTime = Random.Range(0, 1000)/1000f;
            }
            // Applies the current view-distance setting right away rather than waiting for the
            // first event; passing null is harmless because the handler never reads its argument.
            OnInnerViewChange(null);
        }

        private void OnInnerViewChange(Event.ObjectEvent oEvent)
        {
            if(ncUICurve != null)
            {
                // With InnerViewDistance on, the animated node is drawn at 80 percent size,
                // otherwise at full size; the event payload is ignored.
                ncUICurve.transform.localScale = API.Setting.InnerViewDistance ? Vector3.one * 0.8f : Vector3.one;
            }
        }

        //头像点击事件
        private void OnHeadIconClickHandler()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            // Clicks that arrive before RegisterCallBack or after Destroy only play the sound.
            if(mHeadClick != null)
            {
                mHeadClick(characterType,NpcID);
            }
        }

        void InitIcon()
        {
            // Queries the main-city service only while it is running; if it is not running, or has
            // no display info for NpcID, the icon keeps the sprite it already had.
            if(API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityService = API.DataService.Get<MainCityDataService>();
                
                if(mMainCityService != null)
                {
                    InnerCityStateDisplayInfo displayInfo = mMainCityService.GetInnerCityStateDisplayInfo(NpcID);
                    
                    if(displayInfo != null)
                    {
                        CImage iconImage = mIcon.GetComponent<CImage>();
                        iconImage.ChangeSprite(displayInfo.ShowIcon);
                        API.UITools.AdjustRectEnclosure(iconImage, 48f);
                    }
                }
            }
        }

        void InitRedPoint()
        {
            // Sets the state icon from the current red-point result for this type; TaskNpc,
            // Formation and Transfer have no case here, so their icon's visibility is left
            // unchanged.
            switch(characterType)
            {
                case CharacterType.UnLockNpc:
                    bool Kingdom = false;
                    // GetRedResult fills the local flag by reference, and the flag starts as false
                    // before the call.
                    API.RedPoint.GetRedResult(RedPointType.RED_TYPE_UNLOCK_AREA, ref Kingdom);
                    mIconRoot.gameObject.SetActive(Kingdom);
                    break;
                case CharacterType.Challenge:
                    if(API.DataService.StateRunning<ChallengeDataService>())
                    {    
                        ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                        if( mChallengeDataService != null)
                        {
                            DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                            if(mChallengeConfInfo != null)
                            {
                                // Every challenge NPC shares one character type, so the config's
                                // ChallengeType for NpcID picks which of five red-point types
                                // applies; any other challenge type leaves the icon unchanged.
                                switch((ChallengeType)mChallengeConfInfo.ChallengeType)
                                {
                                    // 阵图
                                    case ChallengeType.CHALLENGE_FORMATION:
                                        bool CGFormation = false;
                                        API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CGFOMATION, ref CGFormation);
                                        mIconRoot.gameObject.SetActive(CGFormation);
                                        break;
                                    // 证书
                                    case ChallengeType.CHALLENGE_GENERAL:
                                          bool CGGenral = false;
                                        API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CGGENERAL, ref CGGenral);
                                        mIconRoot.gameObject.SetActive(CGGenral);
                                        break;
                                    // 精英
                                    case ChallengeType.CHALLENGE_ELITE:
                                        bool CGELITE = false;
                                        API.RedPoint.GetRedResult(RedPointType.RED_TYPE_ELITE, ref CGELITE);
                                        mIconRoot.gameObject.SetActive(CGELITE);
                                        break;
                                    // 新秘营
                                    case ChallengeType.CHALLENGE_FORMATION_NEW:
                                        bool CNFormation = false;
                                        API.RedPoint.GetRedResult(RedPointType.RED_TYPE_NEW_FOMATION, ref CNFormation);
                                        mIconRoot.gameObject.SetActive(CNFormation);
                                        break;
                                     // 众雄之战
                                    case ChallengeType.CHALLENGE_FORMATION_RANK:
                                        bool CRFormation = false;
                                        API.RedPoint.GetRedResult(RedPointType.RED_TYPE_RANK_FOMATION, ref CRFormation);
                                        mIconRoot.gameObject.SetActive(CRFormation);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                // 演武场
                case CharacterType.BattleArenaNpc:
                    bool Nbattlearnea = false;
                    API.RedPoint.GetRedResult(RedPointType.RED_TYPE_BATTLEARENA, ref Nbattlearnea);
                    mIconRoot.gameObject.SetActive(Nbattlearnea);
                    break;
                // 训练场
                case CharacterType.TrainGeneralNpc:
                    bool TrainGeneral = false;
                    API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TRAINGENERAL, ref TrainGeneral);
                    mIconRoot.gameObject.SetActive(TrainGeneral);
                    break;
                // 云间阁
                case CharacterType.RuinsBattleNpc:
                    bool RuinsBattle = false;
                    API.RedPoint.GetRedResult(RedPointType.RED_TYPE_RUINSBATTLE, ref RuinsBattle);
                    mIconRoot.gameObject.SetActive(RuinsBattle);
                    break;
            }
        }
        /// 响应红点消息
        private void OnRedPointChange(Event.ObjectEvent oEvent)
        {
            // The payload is read as a red-point type int at index 0 and a bool at index 1, and
            // the bool is used directly as the icon's visibility.
            if(oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType redPointType = (RedPointType)oEvent.data.GetInt(0);
                bool isRead = oEvent.data.GetBool(1);
                // Each case acts only when this item's characterType matches the event's red-point
                // type (and, for challenge types, when the config's ChallengeType matches too), so
                // one broadcast updates only the relevant heads.
                switch(redPointType)
                {
                    // 阵图
                    case RedPointType.RED_TYPE_CGFOMATION:
                        // Uses the same lookup as InitRedPoint: the item must be a Challenge NPC
                        // whose config is a formation challenge. If the service is not running or
                        // has no config for NpcID, the event is ignored; the next four cases
                        // follow the same pattern.
                        if(characterType == CharacterType.Challenge)
                        {
                            if(API.DataService.StateRunning<ChallengeDataService>())
                            {    
                                ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                                if( mChallengeDataService != null)
                                {
                                    DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                                    if(mChallengeConfInfo != null)
                                    {
                                        if(mChallengeConfInfo.ChallengeType == (int)ChallengeType.CHALLENGE_FORMATION)
                                        {
                                            mIconRoot.SetActive(isRead);
                                        }                                
                                    }
                                }
                            }
                        }
                        break;
                        // 证书
                    case RedPointType.RED_TYPE_CGGENERAL:
                        if(characterType == CharacterType.Challenge)
                        {
                            if(API.DataService.StateRunning<ChallengeDataService>())
                            {    
                                ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                                if( mChallengeDataService != null)
                                {
                                    DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                                    if(mChallengeConfInfo != null)
                                    {
                                        if(mChallengeConfInfo.ChallengeType == (int)ChallengeType.CHALLENGE_GENERAL)
                                        {
                                            mIconRoot.SetActive(isRead);
                                        }                                
                                    }
                                }
                            }
                        }
                        break;
                        // 精英
                    case RedPointType.RED_TYPE_ELITE:
                        if(characterType == CharacterType.Challenge)
                        {
                            if(API.DataService.StateRunning<ChallengeDataService>())
                            {    
                                ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                                if( mChallengeDataService != null)
                                {
                                    DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                                    if(mChallengeConfInfo != null)
                                    {
                                        if(mChallengeConfInfo.ChallengeType == (int)ChallengeType.CHALLENGE_ELITE)
                                        {
                                            mIconRoot.SetActive(isRead);
                                        }                                
                                    }
                                }
                            }
                        }
                        break;
                        // 新秘营
                    case RedPointType.RED_TYPE_NEW_FOMATION:
                        if(characterType == CharacterType.Challenge)
                        {
                            if(API.DataService.StateRunning<ChallengeDataService>())
                            {    
                                ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                                if( mChallengeDataService != null)
                                {
                                    DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                                    if(mChallengeConfInfo != null)
                                    {
                                        if(mChallengeConfInfo.ChallengeType == (int)ChallengeType.CHALLENGE_FORMATION_NEW)
                                        {
                                            mIconRoot.SetActive(isRead);
                                        }                                
                                    }
                                }
                            }
                        }
                        break;
                        // 众雄之战
                    case RedPointType.RED_TYPE_RANK_FOMATION:
                        if(characterType == CharacterType.Challenge)
                        {
                            if(API.DataService.StateRunning<ChallengeDataService>())
                            {    
                                ChallengeDataService mChallengeDataService = API.DataService.Get<ChallengeDataService>();
                                if( mChallengeDataService != null)
                                {
                                    DChallengeConfInfo mChallengeConfInfo =  mChallengeDataService.GetChallengeConfInfoByID(NpcID);
                                    if(mChallengeConfInfo != null)
                                    {
                                        if(mChallengeConfInfo.ChallengeType == (int)ChallengeType.CHALLENGE_FORMATION_RANK)
                                        {
                                            mIconRoot.SetActive(isRead);
                                        }                                
                                    }
                                }
                            }
                        }
                        break;
                        // 州界-解锁红点
                    case RedPointType.RED_TYPE_UNLOCK_AREA:
                        // Non-challenge types need only the character type to match.
                        if( characterType == CharacterType.UnLockNpc)
                        {
                            mIconRoot.SetActive(isRead);
                        }
                        break;
                        // 演武场
                    case RedPointType.RED_TYPE_BATTLEARENA:
                        if( characterType == CharacterType.BattleArenaNpc)
                        {
                            mIconRoot.SetActive(isRead);
                        }
                        break;
                        // 训练场
                    case RedPointType.RED_TYPE_TRAINGENERAL:
                        if( characterType == CharacterType.TrainGeneralNpc)
                        {
                            mIconRoot.SetActive(isRead);
                        }
                        break;
                        // 云间阁
                    case RedPointType.RED_TYPE_RUINSBATTLE:
                        if(characterType == CharacterType.RuinsBattleNpc)
                        {
                            mIconRoot.SetActive(isRead);
                        }
                        break;
                }

            }
        }

        // 布营点击事件
        private void OnClickFormationHanlder()
        {
            // Behaves exactly like the state icon click: both report characterType and NpcID
            // through mHeadClick.
            API.Sound.PlayUIAudio("ButtonClick");
            if(mHeadClick != null)
            {
                mHeadClick(characterType,NpcID);
            }
        }

        // 解锁点击角色事件
        private void OnClickUnLockHead()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            if(mHeadClick != null)
            {
                mHeadClick(characterType,NpcID);
            }
        }
        //加载的时候 分支是任务还是NPC  NPC还要解析解锁NPC还是已解锁NPC
        public override void OnShow(VarStore varstore = null)
        {
            base.OnShow(varstore);
            // A null or empty store leaves the item's fields and widgets as they were.
            if(varstore != null && varstore.GetCount() > 0)
            {
                // Values are read one after another, so the cursor is rewound first. Each branch
                // below must read them in the order the caller wrote them: the type first, then
                // that branch's own fields.
                varstore.Position = 0;//参数全部有序存储
                characterType = (CharacterType)varstore.GetInt();
                // All three roots are hidden before a branch turns one back on, so an item reused
                // for another type never shows two layouts at once.
                mTaskRoot.SetActive(false);
            
                // 先隐藏所有类型
                mUnLockRoot.SetActive(false);
                mFormationRoot.SetActive(false);
                //当前为签到
                if(characterType == CharacterType.TaskNpc)
                {
                    mTaskRoot.SetActive(true);
                    // Task layout: task id, has-task flag, NPC id, row.
                    TaskID = varstore.GetInt();
                    HaskTask = varstore.GetBool();
                    NpcID = varstore.GetInt();
                    TaskRow = varstore.GetInt();
                    // 是否是今日签到
                    button.gameObject.SetActive(HaskTask);
                    
                }
                // 解锁NPC 只需要名字和等级
                else if(characterType == CharacterType.UnLockNpc)
                {
                    mUnLockRoot.SetActive(true);
                    // Unlock layout: name, level, NPC id.
                    string UnlockNpcName = varstore.GetString();
                    int NpcLevel = varstore.GetInt();
                    NpcID = varstore.GetInt();
                    mUnLockNpcName.text = API.Text.GetNameString(UnlockNpcName);
                    RectTransform UnLockHeadBtnRect = mUnLockHeadBtn.gameObject.GetComponent<RectTransform>();
                    // The tag button is sized to the text, at its preferred width plus 40 with the
                    // height unchanged; a name 120 wide gives a button 160 wide.
                    float with =mUnLockNpcName.preferredWidth + 40;
                    UnLockHeadBtnRect.sizeDelta = new Vector2(with,UnLockHeadBtnRect.sizeDelta.y);
                    mUnLockNpcLevel.text = NpcLevel.ToString();
                   
                } else if(characterType == CharacterType.Challenge)
                {
                    mUnLockRoot.SetActive(true);
                    // The level text is hidden for this type, and the same happens in the arena,
                    // training and ruins branches below.
                    mUnLockNpcLevel.gameObject.SetActive(false);
                    string UnlockNpcName = varstore.GetString();
                    // Challenge layout: name, then one entry skipped without being read, then NPC
                    // id.
                    varstore.Position ++;
                    NpcID = varstore.GetInt();
                    mUnLockNpcName.text = API.Text.GetNameString(UnlockNpcName);
                    RectTransform UnLockHeadBtnRect = mUnLockHeadBtn.gameObject.GetComponent<RectTransform>();
                    float with =mUnLockNpcName.preferredWidth + 40;
                    UnLockHeadBtnRect.sizeDelta = new Vector2(with,UnLockHeadBtnRect.sizeDelta.y);
                }
                // 布营角色
                else if(characterType == CharacterType.Formation || characterType == CharacterType.Transfer)
                {
                    mFormationRoot.SetActive(true);
                    // Formation and Transfer layout: name, portrait path, NPC id.
                    string UnlockNpcName = varstore.GetString();
                    string TextarUrl = varstore.GetString();
                    NpcID = varstore.GetInt();

                    mHeroName.text = API.Text.GetNameString( UnlockNpcName);
                    HeadIcon.SetTexture(TextarUrl);
                } else if(characterType == CharacterType.BattleArenaNpc)
                {
                    mUnLockRoot.SetActive(true);
                    mUnLockNpcLevel.gameObject.SetActive(false);
                    // The battle arena, training and ruins layouts are the same: name, then NPC
                    // id, with the tag sized as above.
                    string UnlockNpcName = varstore.GetString();
                    NpcID = varstore.GetInt();
                    mUnLockNpcName.text = API.Text.GetNameString(UnlockNpcName);
                    RectTransform UnLockHeadBtnRect = mUnLockHeadBtn.gameObject.GetComponent<RectTransform>();
                    float with =mUnLockNpcName.preferredWidth + 40;
                    UnLockHeadBtnRect.sizeDelta = new Vector2(with,UnLockHeadBtnRect.sizeDelta.y);
                }else if(characterType == CharacterType.TrainGeneralNpc)
                {
                    mUnLockRoot.SetActive(true);
                    mUnLockNpcLevel.gameObject.SetActive(false);
                    string UnlockNpcName = varstore.GetString();
                    NpcID = varstore.GetInt();
                    mUnLockNpcName.text = API.Text.GetNameString(UnlockNpcName);
                    RectTransform UnLockHeadBtnRect = mUnLockHeadBtn.gameObject.GetComponent<RectTransform>();
                    float with =mUnLockNpcName.preferredWidth + 40;
                    UnLockHeadBtnRect.sizeDelta = new Vector2(with,UnLockHeadBtnRect.sizeDelta.y);
                }else if(characterType == CharacterType.RuinsBattleNpc)
                {
                    mUnLockRoot.SetActive(true);
                    mUnLockNpcLevel.gameObject.SetActive(false);
                    string UnlockNpcName = varstore.GetString();
                    NpcID = varstore.GetInt();
                    mUnLockNpcName.text = API.Text.GetNameString(UnlockNpcName);
                    RectTransform UnLockHeadBtnRect = mUnLockHeadBtn.gameObject.GetComponent<RectTransform>();
                    float with =mUnLockNpcName.preferredWidth + 40;
                    UnLockHeadBtnRect.sizeDelta = new Vector2(with,UnLockHeadBtnRect.sizeDelta.y);
                }
                // The icon and red dot are refreshed only after characterType and NpcID are set,
                // since both lookups depend on them.
                InitIcon();
                InitRedPoint();            
            }
        }

        /// <summary>
        /// Replaces both callbacks at once; leaving out the second argument clears any earlier task
        /// callback.
        /// </summary>
        public  void RegisterCallBack(OnCharacterHeadlick call, OnTaskNpcClick Call = null)
        {
            mHeadClick = call;
            mItemClick = Call;
        }

        private void OnClickItem()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            // Fires only when the last task show marked a task as available and a task callback is
            // registered.
            if(HaskTask && mItemClick != null)
            {
                 mItemClick(NpcID, TaskID, TaskRow);
            }
            
        }

        public override void Destroy()
        {
            // IDs go back to -1 and both callbacks are cleared, so late events or clicks have
            // nothing to report.
            TaskID = -1;
            mItemClick = null;
            mHeadClick = null;
            NpcID = -1;
            // These removals must pass the same handlers that OnStart added, or the events would
            // keep calling this item.
            API.Event.Remove(Launch.Event.EventDefine.OnRedPointChange,OnRedPointChange);
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_4,OnInnerViewChange);
            if(button != null)
            {
                button.onClick.RemoveListener(new UnityAction(OnClickItem));
                button = null;
            }
            
            if(mIcon != null)
            {
                mIcon.onClick.RemoveListener(OnHeadIconClickHandler);
                mIcon = null;
            }
            if(mUnLockHeadBtn != null)
            {
                mUnLockHeadBtn.onClick.RemoveListener(OnClickUnLockHead);
                mUnLockHeadBtn = null;
            }
            if(mFormationBtn != null)
            {
                mFormationBtn.onClick.RemoveListener(OnClickFormationHanlder);
                mFormationBtn = null;
            }
        }
    }
}
