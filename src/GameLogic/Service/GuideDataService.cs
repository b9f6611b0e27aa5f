/*
 * Drives the scripted new-player guide. It reads guide definitions from a GuideSerializer and
 * walks one GuideInfo's step array in order. For each step it shows a highlight through
 * GuidePanelService or a dialogue through DialoguePanelService, or it stages world-map army
 * spawns, marches and a battle switch. Steps are entered through PerformGuide, which advances
 * mGuideStep, reports it to the server and dispatches on the step's GuideType. The chosen handler
 * waits for a click, drag, tile tap, building tap, scene event or timer and then calls
 * PerformGuide again. Polls and delays share one timer key, so handlers commonly destroy the
 * running guide timer before creating another. OnEndGuide tears down listeners, timers, camera
 * locks and the overlay, and it either skips guide 1 past its opening drama or clears the guide
 * state.
 */
using Civilization.Launch.Define;
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using System;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Interface;
using Civilization.GameLogic.Scene.World;
using UnityEngine.UI;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Utils;
using Action = System.Action;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Define;
using System.Text;
using System.Linq;
using Civilization.Launch.Helpers;
using Civilization.Core.Net;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lifecycle runs through the BaseService overrides. Create allocates state and starts the
    /// asynchronous config load. Init binds the role's GuideID property once, until Reset or
    /// Destroy clears bStart. Stop releases the serializer. Destroy detaches the event-bus handlers
    /// and drops cached references.
    /// </summary>
    public class GuideDataService : BaseService
    {
        /// <summary>
        /// Sub-message codes written as the first int of a CS_MSG_GUIDE custom message. NEXT_STEP
        /// is followed by the guide ID and the step, while FINISH is sent on its own.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_MSG_GUIDE_NEXT_STEP,
            CS_MSG_GUIDE_FINISH,
        }

        public enum GuideDirection
        {
            None,
            LeftTop,
            LeftBotton,
            RightBotton,
            RightTop,
        }
        /// <summary>
        /// Step kinds. The config stores them as ints in GuidestepInfo.GuideType, and PerformGuide
        /// casts them back to pick a handler. A NULL step is skipped straight to the next step.
        /// </summary>
        public enum GuideType
        {
            NULL,
            Dialogue,
            Click,
            Slide,
            InnerBuild,
            NPC,
            FightScene,
            ChangeScene,
            WorldMap,
            CreateArmy,
        }
        /// <summary>
        /// Work deferred to a later frame. The delegate is stored in a VarStore and invoked by
        /// DelayDoSth with that same VarStore.
        /// </summary>
        delegate void DelayDoSthDelegate(VarStore var);
        /// <summary>
        /// GuideMgr的操作
        /// </summary>

        private GameObject mGuideMapLayer;
        /// <summary>
        /// Background sprite shown at the main city while guide 1 is at step 28 or lower. It is
        /// created once and reused across those steps, and afterwards it is only deactivated, not
        /// destroyed.
        /// </summary>
        private GameObject mCustomMapSpriteObj;
        private SpriteRenderer mCustomMapSpriteRenderer;
        private MarchObject armyObject;
        /// <summary>
        /// Formation GameObjects made by CreateArmy, keyed by the step's Pos offset. MarchArmy
        /// looks its army up by the same Pos, so a march step must share the Pos of an earlier
        /// spawn step.
        /// </summary>
        private Dictionary<Vector2, GameObject> guideArmyList;
        /// <summary>
        /// Created on first use in OnFightScene and then kept. It loads the recorded battle data
        /// named by the step's PanelName.
        /// </summary>
        private LocalSecretMsg mLocalSecretMsg;
        private Dictionary<Vector2, MarchObject> mMarchObjList;
        /// <summary>
        /// Guide being played. Zero means no guide is running, and OnGuideIDChange uses that to
        /// decide whether a role update may start one.
        /// </summary>
        public int mGuideID { get; private set; }
        /// <summary>
        /// 1-based position in mCurGuideInfo.Arrays. PerformGuide increments it and then reads
        /// Arrays[mGuideStep - 1], so zero means the first step has not been entered yet.
        /// </summary>
        public int mGuideStep { get; private set; }
        private GuideInfo mCurGuideInfo;
        private GuidestepInfo mCurGuideStepInfo;
        /// <summary>
        /// Counts clicks on the dialogue button. It is reset when the dialogue panel shows and
        /// compared against the dialogue's node count.
        /// </summary>
        private int nIndex;
        private IPanel mPanel;
        private Button mButton;
        private DragHandler mDragHandler;
        private CScrollRect mCScrollRect;
        /// <summary>
        /// Deadlines in Time.time seconds: fFindTime for the panel and scene polls, fFindButtonTime
        /// for the button poll. A poll that passes its deadline ends the guide.
        /// </summary>
        private float fFindTime = 0f;
        private float fFindButtonTime = 0f;
        readonly private int nGotoInnerCityGuideID = -1;
        private GuideSerializer mGuideSer;
        private InnerCityChunkSerializer _InnerCityChunkSer;
        /// <summary>
        /// Loaded on first access from a path built from the name of the role's current inner-city
        /// style, then cached. A later style change keeps the first serializer until Destroy clears
        /// the field.
        /// </summary>
        private InnerCityChunkSerializer InnerCityChunkSer
        {
            get
            {
                if (_InnerCityChunkSer == null)
                {
                    _InnerCityChunkSer = API.Serial.GetSerializer<InnerCityChunkSerializer>((ResourceDefine.XMLPath + ((Civilization.Logic.InnerCity.BuildStyle)API.Role.InnerCityStyle).ToString() + "/" + "InnerCityChunk"));
                }
                return _InnerCityChunkSer;
            }
        }
        /// <summary>
        /// Step count of guide 1's opening drama, parsed from the NewDrama game-config string in
        /// Create. bNewDrama, PerformGuide and OnEndGuide compare the current step against it.
        /// </summary>
        private int mNewDrama = 0;
        /// <summary>
        /// Set when OnEndGuide skips past the drama. Afterwards, entering step 1 of guide 1 (or of
        /// a guide ID of 0 or lower) jumps straight to mNewDrama + 2.
        /// </summary>
        private bool bOverDrama = false;
        private DictionaryEx<Button, GuideInfo> mDicGuide;

        /// <summary>
        /// True while guide 1 is still inside its drama, meaning its step is below mNewDrama.
        /// Example with mNewDrama 10: step 9 gives true and step 10 gives false.
        /// </summary>
        public bool bNewDrama
        {
            get
            {
                if (mGuideID == 1 && mNewDrama > mGuideStep)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// One timer key shared by the guide's polls and delays. Many callers destroy an existing
        /// timer under this key before creating a new one, and FightEnd treats an existing timer as
        /// a reason not to advance.
        /// </summary>
        private const string strGuideTimerKey = "guideTimerKey";
        /// <summary>
        /// Prefix of the PlayerPrefs key, completed with the role's UniqueId. The stored value
        /// equals the UniqueId once the finish has been reported for that role.
        /// </summary>
        private const string strSkipGuideKey = "strSkipGuideKey";
        /// <summary>
        /// Guards Init, so the GuideID binding and the initial ShowGuide happen once until Reset or
        /// Destroy clears it.
        /// </summary>
        private bool bStart = false;
        public GuideDataService()
        {
        }

        /// <summary>
        /// Set to true each time PerformGuide reaches the dispatch of a step, and cleared when
        /// OnEndGuide resets the guide state.
        /// </summary>
        public bool bFlagContinueToGuide = false;

        /// <summary>
        /// 开始打引导
        /// </summary>
        public void ShowGuide(int id = 0,bool bInitGuide = false)
        {
            // Nothing runs while the guide function switch is off, including a call with an
            // explicit ID.
            if (!API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_GUIDE))
            {
                return;
            }

            // Once the finish marker is stored for this role, automatic starts (id 0) return here.
            // An explicit id bypasses this check.
            var strskip = PlayerPrefs.GetString(API.StringHelper.StringBuilder(strSkipGuideKey, API.Role.UniqueId));
            if (!string.IsNullOrEmpty(strskip) && id == 0 && strskip.Equals(API.Role.UniqueId))
            {
                return;
            }
            if (API.UIService.StateRunning<TaskPanelService>())
            {
                API.UIService.Close<TaskPanelService>();
            }

            // An explicit id starts that guide from its first step and ignores the role's saved ID
            // and step.
            if (id != 0)
            {
                mGuideStep = 0;
                mGuideID = id;
                ShowGuideButton(id);
                return;
            }

            // An automatic start resumes the role's saved guide ID. The saved step is loaded, but
            // the branch below replaces it.
            mGuideID = API.Role.GuideID;
            mGuideStep = API.Role.GuideStep;
            if (bInitGuide)
            {
                mGuideStep = 0;
            }
            // Resolves the start step. Guide 1 restarts at 0 while bNewDrama holds and otherwise
            // at mNewDrama; every other guide restarts at 0. Example with mNewDrama 10 for guide
            // 1: a step of 5 (or 0 after bInitGuide) gives 0, and a step of 15 gives 10. The first
            // PerformGuide then enters step 1 or step 11.
            if (!bNewDrama && mGuideID == 1)//改为不存储，自己加的判断
            {
                mGuideStep = mNewDrama;
            }
            else
            {
                mGuideStep = 0;
            }
            // A role without a guide (ID 0) goes through OnEndGuide, so the overlay, timers and
            // camera locks are restored.
            if (mGuideID != 0)
            {
                ShowGuideButton(mGuideID);
            }
            else
            {
                OnEndGuide();
            }
        }

        /// <summary>
        /// Public entry to OnEndGuide. The main panel is shown again afterwards, even if OnEndGuide
        /// started another step that hid it.
        /// </summary>
        public void EndCurGuide()
        {

            OnEndGuide();
            if (API.UIService.StateRunning<MainPanelService>()) { LogHelper.Log(API.StringHelper.StringBuilder("API.UIService.Get<MainPanelService>().SetShowState(true); 121")); API.UIService.Get<MainPanelService>().SetShowState(true); }
        }

        /// <summary>
        /// 向服务器发送结束新手引导
        /// </summary>
        public void OnSendEndGuideToSvr()
        {
            // Reports the whole guide as finished and stores the skip marker locally. After that,
            // ShowGuide(0) returns early and HasGuide returns false for this role.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)CS_SUB_MSG.CS_MSG_GUIDE_FINISH);
            Helper.Net.SendCustom((int)MsgCustomType.CS_MSG_GUIDE, var);
            LogHelper.Log(API.StringHelper.StringBuilder("向服务器发送结束新手引导!", "\t GuideID: ", API.Role.GuideID.ToString(), "\t GuideStep: ", API.Role.GuideStep));
            PlayerPrefs.SetString(API.StringHelper.StringBuilder(strSkipGuideKey, API.Role.UniqueId), API.Role.UniqueId);
        }

        /// <summary>
        /// InitGuidePanel runs on every call, so the overlay is restored for a step already in
        /// progress. The binding and the first start happen only while bStart is false.
        /// </summary>
        public void Init()
        {
            InitGuidePanel();

            if (bStart)
            {
                return;
            }
            bStart = true;

            // Later GuideID changes on the role are routed to OnGuideIDChange.
            API.Role.BindProp("GuideID", OnGuideIDChange);

            // A role with a pending guide starts it from step 0 through InitWait.
            if (API.Role.GuideID > 0)
            {
                InitWait(null);
            }
        }

        /// <summary>
        /// Marks no guide as running, which lets the next GuideID change start the role's guide
        /// through OnGuideIDChange.
        /// </summary>
        public void SubmitTask()
        {
            mGuideID = 0;
        }

        #region interface implement
        /// <summary>
        /// The guide serializer arrives later through OnGuideConfigLoad. Until then,
        /// ShowGuideButton logs an error and returns, so a guide requested too early is dropped.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                mDicGuide = new DictionaryEx<Button, GuideInfo>();
                API.Serial.GetSerializerAsync<GuideSerializer>(OnGuideConfigLoad);

                API.Event.Add(Civilization.Launch.Event.EventDefine.On_ROLE_REMOVE, OnRoleRemoveHandler);
                mNewDrama = API.StringHelper.IntParse(API.Text.GetGameConfigString("NewDrama"));
                return true;
            }


            return false;
        }

        /// <summary>
        /// A GuideID change during a running guide is ignored. Otherwise the role's guide is
        /// started.
        /// </summary>
        private void OnGuideIDChange()
        {

            // 如果引导中，直接退出
            if (mGuideID != 0) return;

            ShowGuide();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {


                return true;
            }
            return false;
        }

        /// <summary>
        /// 初始化状態打开引导
        /// </summary>
        private void InitGuidePanel()
        {
            // Reopens the overlay when a non-dialogue step is already under way but
            // GuidePanelService is closed. A Click step also has its highlight rebuilt on the next
            // frame.
            if (mGuideStep != 0 && mCurGuideStepInfo != null && mCurGuideStepInfo.GuideType != (int)GuideType.Dialogue && !API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
                if (mCurGuideStepInfo.GuideType == (int)GuideType.Click)
                {
                    API.NextFrame.Add(1, ShowGuideClick);
                }
            }

            // Shows or hides the main panel to match the current step's HideMainPanel flag.
            if (mCurGuideStepInfo != null && API.UIService.StateRunning<MainPanelService>()) { LogHelper.Log(API.StringHelper.StringBuilder("API.UIService.Get<MainPanelService>().SetShowState(!mCurGuideStepInfo.HideMainPanel); 206")); API.UIService.Get<MainPanelService>().SetShowState(!mCurGuideStepInfo.HideMainPanel); }
        }

        private void InitWait(VarStore varStore)
        {
            ShowGuide(0, true);
        }

        /// <summary>
        /// Clearing bStart lets the next Init bind GuideID and start the guide again.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                bStart = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases the loaded guide serializer. The reference itself is dropped in Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mGuideSer != null)
                {
                    mGuideSer.Destroy();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops cached config and UI references, removes the event-bus handlers and the role
        /// binding, detaches the click listener and kills the guide timer.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                _InnerCityChunkSer = null;
                mGuideSer = null;

                mDicGuide.Clear();
                mDicGuide = null;
                mPanel = null;

                mDragHandler = null;

                mCurGuideInfo = null;

                mCurGuideStepInfo = null;

                bStart = false;

                API.Event.Remove(Civilization.Launch.Event.EventDefine.On_ROLE_REMOVE, OnRoleRemoveHandler);

                API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnBuildClickHandler);

                API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnNPCClickHandler);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnClickTile, OnClickTileHandle);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_End, FightEnd);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_Stop, FightEnd);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.Scene_Switch_Result, OnChangeSceneResultHandler);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverseByInnerNpc);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverse);
                API.Role.UnBindProp("GuideID", OnGuideIDChange);
                if (mButton != null)
                {
                    mButton.onClick.RemoveListener(OnSentCompleteClickGuide);
                    mButton = null;
                }

                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// When the role is removed, the whole service is closed through the data-service manager.
        /// </summary>
        private void OnRoleRemoveHandler(ObjectEvent oEvent)
        {
            API.DataService.Close<GuideDataService>();
        }

        /// <summary>
        /// Callback of the asynchronous load started in Create. A null serializer leaves mGuideSer
        /// unset, so no guide can start.
        /// </summary>
        private void OnGuideConfigLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mGuideSer = serializer as GuideSerializer;
            }
        }
        #endregion

        #region logic

        #region 引导开始
        /// <summary>
        /// 根据按钮显示引导动画
        /// </summary>
        private void ShowGuideButton(int ID)
        {
            // Loads the GuideInfo for the ID, checks CanPlay, then enters the next step through
            // PerformGuide. With a missing serializer or an unknown ID it logs and returns,
            // leaving the mGuideID and mGuideStep that ShowGuide already set.
            if (mGuideSer == null)
            {
                LogHelper.LogError("GuideSerializer is NULL at GuideDataService.ShowGuideButton()");
                return;
            }

            mCurGuideInfo = mGuideSer.GetGuideInfoById(ID);
            if (mCurGuideInfo == null)
            {
                LogHelper.LogError("GuideInfo is NULL at GuideDataService.ShowGuideButton() by ID=" + ID);
                return;
            }
            // When CanPlay refuses, an open overlay is closed and nothing advances. mGuideID stays
            // set, so OnGuideIDChange will not restart the guide.
            if (!CanPlay())
            {
                if (API.UIService.StateRunning<GuidePanelService>())
                {
                    API.UIService.Close<GuidePanelService>();
                }
                return;
            }

            PerformGuide();
        }

        /// <summary>
        /// Returns true only when HasRunningService reports false for the listed panel service
        /// types.
        /// </summary>
        private bool CanPlay()
        {
            if (!API.UIService.HasRunningService(new Type[] {
                typeof(MainPanelService),
                typeof(MainCityPanelService),
                typeof(HeadInfoPanelService),
                typeof(GuidePanelService),
                typeof(DialoguePanelService),
                typeof(GetHeroCradPanelService)
            }))
            {
                return true;
            }
            return false;
        }

        private bool CanPlayByPanelName()
        {
            if (!CanPlay())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs the delegate queued through API.NextFrame. It first removes any ShowGuideClick
        /// queued on NextFrame, so a deferred map setup cancels a pending click highlight. A null
        /// VarStore does nothing further.
        /// </summary>
        private void DelayDoSth(VarStore vars)
        {
            API.NextFrame.Remove(ShowGuideClick);

            if (vars == null)
            {
                return;
            }

            var del = vars.GetDelegate() as DelayDoSthDelegate;

            if (del != null)
            {
                del(vars);
            }
        }

        /// <summary>
        /// 执行下一个引导
        /// </summary>
        public void PerformGuide()
        {
            // Steps are 1-based, so a call made at step 0 enters Arrays[0].
            mGuideStep += 1;
            // After the drama has been skipped once, entering step 1 of guide 0 or 1 jumps over
            // it. With mNewDrama 10, the step becomes 12 and Arrays[11] is entered.
            if (mGuideID <= 1 && mGuideStep == 1 && bOverDrama)
            {
                mGuideStep = mNewDrama + 2;
            }

            // Running past the last entry ends the guide. Example: with 20 steps, step 21
            // satisfies Length < step and goes to OnEndGuide.
            if (mCurGuideInfo == null || mCurGuideInfo.Arrays.Length < mGuideStep)
            {
                OnEndGuide();
                return;
            }


            // The server is told about each step before it is shown, using mGuideID and the new
            // mGuideStep.
            OnSendStartGuideID();

            mCurGuideStepInfo = mCurGuideInfo.Arrays[mGuideStep - 1];

            // A null entry logs and stops here, with the step already counted and reported.
            if (mCurGuideStepInfo == null)
            {
                LogHelper.LogError("mCurGuideStepInfo is NULL at GuideManager.PerformGuide()");
                return;
            }

            if (API.UIService.StateRunning<MainPanelService>()) { LogHelper.Log(API.StringHelper.StringBuilder("API.UIService.Get<MainPanelService>().SetShowState(!mCurGuideStepInfo.HideMainPanel); 457")); API.UIService.Get<MainPanelService>().SetShowState(!mCurGuideStepInfo.HideMainPanel); }




            // Guide 1 up to step 28 uses a flat backdrop whose setup is deferred one frame through
            // DelayDoSth. Later steps and other guides undo the setup at once.
            if (mGuideID == 1 && mGuideStep <= 28)
            {

                DelayDoSthDelegate del = (VarStore v) =>
                {
                    // The backdrop is built once. The prefab is chosen by inner-city style (0
                    // picks the Euro variant), parented to a custom map layer, scaled, and drawn
                    // at sorting order 10000 at the main city's world position.
                    if (mCustomMapSpriteObj == null)
                    {
                        Vector2 vecPos = new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y) + new Vector2(0, 0);
                        Vector2 pos = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.GetUIPosByData((int)vecPos.x, (int)vecPos.y);
                        Vector3 pos2 = WorldMapManager.Instance.TileMap.UIPosToWorldPos(pos);

                        mGuideMapLayer = WorldMapManager.Instance.TileMap.GetCustomLayer("GuideMapLayer", 50);

                        string guideName = API.Role.InnerCityStyle == 0 ? "GuideBattleEuro" : "GuideBattleAsia";
                        GameObject prefabObj = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.FightBackgroundPath, guideName)) as GameObject;
                        mCustomMapSpriteObj = Helper.Asset.Instantiate(prefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                        mCustomMapSpriteObj.transform.SetParent(mGuideMapLayer.transform);
                        mCustomMapSpriteObj.SetActive(true);
                        mCustomMapSpriteObj.transform.localScale = new Vector3(280f, 560f, 1f);
                        mCustomMapSpriteObj.transform.position = pos2;
                        mCustomMapSpriteRenderer = mCustomMapSpriteObj.GetComponent<SpriteRenderer>();
                        if (mCustomMapSpriteRenderer != null)
                        {
                            mCustomMapSpriteRenderer.sortingLayerName = GameLayerSortDefine.Layer_Default;
                            mCustomMapSpriteRenderer.sortingOrder = 10000;
                        }
                    }
                    // The main camera switches to orthographic, dynamic map effects are hidden,
                    // and the map touch panel's collider is disabled so the map takes no touches.
                    if (API.Camera.MainCamera != null)
                    {
                        API.Camera.MainCamera.orthographic = true;
                    }
                    var effectLayer = WorldMapManager.Instance.TileMap.GetCustomLayer("DynamicEffects");
                    if (effectLayer != null)
                    {
                        effectLayer.gameObject.SetActive(false);
                    }
                    UIPanel panel = WorldMapManager.Instance.TileMap.GetTouchPanel();
                    if (panel != null)
                    {
                        BoxCollider boxCollider = panel.GetComponent<BoxCollider>();
                        if (boxCollider != null)
                        {
                            boxCollider.enabled = false;
                        }
                    }
                };

                VarStore vars = VarStore.CreateVarStore();
                vars.AddDelegate(del);
                API.NextFrame.Add(1, DelayDoSth, vars);
            }
            else
            {
                // Reverses the backdrop setup. The sprite is hidden, effects return, the tile map
                // is refreshed, the camera goes back to perspective and map touches are
                // re-enabled.
                if (mCustomMapSpriteObj != null)
                {
                    mCustomMapSpriteObj.SetActive(false);
                }

                var effectLayer = WorldMapManager.Instance.TileMap.GetCustomLayer("DynamicEffects");
                if (effectLayer != null)
                {
                    effectLayer.gameObject.SetActive(true);
                }

                WorldMapManager.Instance.TileMap.ForceUpdate();

                if (API.Camera.MainCamera != null)
                {
                    API.Camera.MainCamera.orthographic = false;
                }

                UIPanel panel = WorldMapManager.Instance.TileMap.GetTouchPanel();
                if (panel != null)
                {
                    BoxCollider boxCollider = panel.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        boxCollider.enabled = true;
                    }
                }

            }

            //引导到战斗场景隐藏上次战斗的主场景
            if (mGuideID == 1 && mNewDrama < mGuideStep)
            {
                // Each guide-1 step beyond mNewDrama destroys the armies and formations recorded
                // so far.
                ClearCreatArmy();
            }
            bFlagContinueToGuide = true;
            GuideType _type = (GuideType)mCurGuideStepInfo.GuideType;
            // Dialogue, CreateArmy and FightScene steps handle the overlay themselves. Every other
            // step type gets GuidePanelService opened before its handler runs.
            if (_type != GuideType.Dialogue && _type != GuideType.CreateArmy && _type != GuideType.FightScene && !API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }
            // Each case first sets whether the overlay lets clicks through. FightScene and
            // CreateArmy allow clicks; the other types block them.
            switch (_type)
            {
                case GuideType.Dialogue:
                    RefreshClickStateInGuidePanel(false);
                    if (API.UIService.StateRunning<GuidePanelService>())
                    {
                        API.UIService.Close<GuidePanelService>();
                    }
                    OnGuideDialogue();
                    break;
                case GuideType.Click:
                    RefreshClickStateInGuidePanel(false);
                    OnGuideClick();
                    break;
                case GuideType.Slide:
                    RefreshClickStateInGuidePanel(false);
                    OnGuideSlide();
                    break;
                case GuideType.InnerBuild:
                    RefreshClickStateInGuidePanel(false);
                    OnGuideInnerBuild();
                    break;
                case GuideType.NPC:
                    RefreshClickStateInGuidePanel(false);
                    OnGuideNPCShow();
                    break;
                case GuideType.FightScene:
                    RefreshClickStateInGuidePanel(true);
                    OnGuideFightScence();
                    break;
                case GuideType.ChangeScene:
                    RefreshClickStateInGuidePanel(false);
                    OnChangeScene();
                    break;
                case GuideType.WorldMap:
                    RefreshClickStateInGuidePanel(false);
                    OnGuideWorldMap();
                    break;
                case GuideType.CreateArmy:
                    RefreshClickStateInGuidePanel(true);
                    OnCreateArmy();
                    break;
                // A NULL step has no action and enters the next step immediately, through
                // recursion.
                case GuideType.NULL:
                    RefreshClickStateInGuidePanel(false);
                    PerformGuide();
                    break;
                default:
                    LogHelper.LogError("mCurGuideStepInfo.GuideType is NULL at GuideManager.PerformGuide() by type =" + mCurGuideStepInfo.GuideType);
                    break;
            }
        }

        /// <summary>
        /// Moves the main-city camera onto the current step's target: the building chunk for
        /// InnerBuild, or the NPC's spawn point for NPC. Other step types do nothing. An
        /// RtsCameraControl is added to the camera when it has none.
        /// </summary>
        public void Goto()
        {
            if (mCurGuideStepInfo == null)
            {
                return;
            }
            switch ((GuideType)mCurGuideStepInfo.GuideType)
            {
                case GuideType.Dialogue:
                    break;
                case GuideType.Click:
                    break;
                case GuideType.Slide:
                    break;
                case GuideType.InnerBuild:
                    // For InnerBuild steps, GuideValue holds the inner-city chunk ID.
                    int id = API.StringHelper.IntParse(mCurGuideStepInfo.GuideValue);
                    InnerCityChunkInfo innerCityChunkInfo = InnerCityChunkSer.GetInnerCityChunkInfo(id);
                    if (innerCityChunkInfo == null)
                    {
                        LogHelper.LogError("InnerCityChunkInfo is NULL at GuideManager.OnGuideInnerBuildByShowGuildPanel() by ID=" + id);
                        return;
                    }

                    Camera camera = API.Camera.MainCityCamera;
                    if (camera != null)
                    {
                        Civilization.Logic.InnerCity.RtsCameraControl cameraControl = camera.GetComponent<Civilization.Logic.InnerCity.RtsCameraControl>();

                        if (cameraControl == null)
                        {
                            cameraControl = camera.gameObject.AddComponent<Civilization.Logic.InnerCity.RtsCameraControl>();
                        }

                        if (cameraControl != null)
                        {
                            cameraControl.JumpTo(innerCityChunkInfo.ModelPosition, false);
                        }
                    }
                    break;
                case GuideType.NPC:
                    // For NPC steps, GuideValue is "npcId,type", and anything that does not split
                    // into two parts is ignored. Only the ID is used here.
                    string[] guideValueArr = API.StringHelper.Split(mCurGuideStepInfo.GuideValue, ',');
                    if (guideValueArr == null || guideValueArr.Length != 2)
                    {
                        return;
                    }
                    int npcID;
                    npcID = API.StringHelper.IntParse(guideValueArr[0]);
                    string npcType = guideValueArr[1];

                    MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (mainCitySceneService != null && mainCitySceneService.SceneHelper != null)
                    {
                        Vector3 firstLoadPosition = mainCitySceneService.SceneHelper.GetNpcBronPosition(npcID);
                        Camera camera2 = API.Camera.MainCityCamera;
                        if (camera2 != null)
                        {
                            Civilization.Logic.InnerCity.RtsCameraControl cameraControl = camera2.GetComponent<Civilization.Logic.InnerCity.RtsCameraControl>();

                            if (cameraControl == null)
                            {
                                cameraControl = camera2.gameObject.AddComponent<Civilization.Logic.InnerCity.RtsCameraControl>();
                            }

                            if (cameraControl != null)
                            {
                                cameraControl.JumpTo(firstLoadPosition, false);
                            }
                        }
                    }
                    break;
                case GuideType.FightScene:
                    break;
                case GuideType.ChangeScene:
                    break;
                case GuideType.WorldMap:
                    break;
                case GuideType.CreateArmy:
                    break;
                default:
                    LogHelper.LogError("mCurGuideStepInfo.GuideType is NULL at GuideManager.PerformGuide() by type =" + mCurGuideStepInfo.GuideType);
                    break;
            }
        }
        #endregion

        #region 引导中
        /// <summary>
        /// 刷新当前引导步骤的界面
        /// </summary>
        public void RefreshCurrentUI()
        {
            // Recomputes the highlight for the current step and pushes it to the overlay. Only
            // Click, Slide, InnerBuild and NPC steps have something to redraw.
            if (mCurGuideStepInfo == null)
            {
                return;
            }
            switch ((GuideType)mCurGuideStepInfo.GuideType)
            {
                case GuideType.Dialogue:
                    break;
                case GuideType.Click:
                    // The button is looked up again and stored in mButton. If it is missing, the
                    // overlay is left as it was.
                    mButton = GetButtonByStepInfoBtnPath();
                    if (mButton == null)
                    {
                        return;
                    }

                    float height = 0f;
                    float width = 0f;
                    Vector3 pos = Vector3.zero;
                    var rrtt = mButton.GetComponent<RectTransform>();
                    Vector3 vectortt = rrtt.TransformPoint(rrtt.localPosition);
                    // A configured Size wins. Otherwise the size comes from the button's bounds in
                    // canvas space, doubled from the extents. Example: extents (40, 20) give width
                    // 80 and height 40.
                    if (mCurGuideStepInfo.Size != Vector2.zero)
                    {
                        height = mCurGuideStepInfo.Size.y;
                        width = mCurGuideStepInfo.Size.x;
                    }
                    else
                    {
                        Bounds bounts = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform);
                        height = bounts.extents.y * 2;
                        width = bounts.extents.x * 2;
                    }

                    // A configured Pos is used as given. Otherwise the centre of the bounds
                    // relative to the canvas is used.
                    if (mCurGuideStepInfo.Pos != Vector2.zero)
                    {
                        pos = new Vector3(mCurGuideStepInfo.Pos.x, mCurGuideStepInfo.Pos.y, 0);
                    }
                    else
                    {
                        pos = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform).center;
                    }

                    // A zero width or height sends nothing to the overlay.
                    if (height == 0 || width == 0)
                    {
                        return;
                    }
                    // Payload order used by the ShowGuidePanel calls in this class: step info,
                    // panel, height, width, position.
                    VarStore var = VarStore.CreateVarStore();
                    var.AddObject(mCurGuideStepInfo);
                    var.AddObject(mPanel);
                    var.AddFloat(height);
                    var.AddFloat(width);
                    var.AddVector3(pos);

                    ShowGuidePanel(var);
                    break;
                case GuideType.Slide:
                    OnGuideSlide();
                    break;
                case GuideType.InnerBuild:
                    // In-city highlights are placed on the head-info panel's canvas, which also
                    // becomes mPanel.
                    mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, ResourceDefine.HEAD_INFO_PANEL));

                    int id = API.StringHelper.IntParse(mCurGuideStepInfo.GuideValue);

                    InnerCityChunkInfo chunk = InnerCityChunkSer.GetInnerCityChunkInfo(id);
                    if (chunk == null)
                    {
                        LogHelper.LogError("InnerCityChunkInfo is NULL at GuideManager.OnGuideInnerBuildByShowGuildPanel() by ID=" + id);
                        return;
                    }

                    Vector3 posScreenBuild = Vector3.zero;
                    Vector3 posBuild = API.Camera.MainCityCamera.WorldToScreenPoint(chunk.ModelPosition);
                    Vector2 posLocalBuild;


                    // The chunk's world position is projected through the main-city camera and
                    // converted into the canvas's local space. If that conversion fails, the
                    // position stays at zero. The chunk's own size applies unless the step's Size
                    // overrides it.
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mPanel.Canvas.transform as RectTransform, posBuild, mPanel.Canvas.worldCamera, out posLocalBuild))
                    {
                        posScreenBuild = posLocalBuild;
                    }


                    float heightBuild = chunk.Height;
                    float widthBuild = chunk.Width;
                    if (mCurGuideStepInfo.Size != Vector2.zero)
                    {
                        heightBuild = mCurGuideStepInfo.Size.y;
                        widthBuild = mCurGuideStepInfo.Size.x;
                    }


                    VarStore varBuild = VarStore.CreateVarStore();
                    varBuild.AddObject(mCurGuideStepInfo);
                    varBuild.AddObject(mPanel);
                    varBuild.AddFloat(heightBuild);
                    varBuild.AddFloat(widthBuild);
                    varBuild.AddVector3(posScreenBuild);

                    ShowGuidePanel(varBuild);
                    break;
                case GuideType.NPC:
                    mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, ResourceDefine.HEAD_INFO_PANEL));
                    // The NPC spawn point is converted the same way, but if the conversion fails
                    // the world position itself is sent. Without a configured Size, width and
                    // height stay 0 and are still sent, unlike the Click case.
                    string[] guideValueArr = API.StringHelper.Split(mCurGuideStepInfo.GuideValue, ',');
                    if (guideValueArr == null || guideValueArr.Length != 2)
                    {
                        return;
                    }
                    int npcID;
                    npcID = API.StringHelper.IntParse(guideValueArr[0]);
                    string npcType = guideValueArr[1];

                    MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (mainCitySceneService != null && mainCitySceneService.SceneHelper != null)
                    {
                        Vector3 firstLoadPosition = mainCitySceneService.SceneHelper.GetNpcBronPosition(npcID);

                        float heightNpc = 0;
                        float widthNpc = 0;
                        Vector2 posNpc = Vector2.zero;
                        Vector3 posScreen = API.Camera.MainCityCamera.WorldToScreenPoint(firstLoadPosition);
                        Vector2 posLocal;
                        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mPanel.Canvas.transform as RectTransform, posScreen, mPanel.Canvas.worldCamera, out posLocal))
                        {
                            firstLoadPosition = posNpc = posLocal;
                        }

                        if (mCurGuideStepInfo.Size != Vector2.zero)
                        {
                            heightNpc = mCurGuideStepInfo.Size.y;
                            widthNpc = mCurGuideStepInfo.Size.x;
                        }


                        VarStore varNpc = VarStore.CreateVarStore();
                        varNpc.AddObject(mCurGuideStepInfo);
                        varNpc.AddObject(mPanel);
                        varNpc.AddFloat(heightNpc);
                        varNpc.AddFloat(widthNpc);
                        varNpc.AddVector3(firstLoadPosition);



                        ShowGuidePanel(varNpc);
                    }
                    break;
                case GuideType.FightScene:
                    break;
                case GuideType.ChangeScene:
                    break;
                case GuideType.WorldMap:
                    break;
                case GuideType.CreateArmy:
                    break;
                default:
                    LogHelper.LogError("mCurGuideStepInfo.GuideType is NULL at GuideManager.PerformGuide() by type =" + mCurGuideStepInfo.GuideType);
                    break;
            }
        }

        #region 活动小队出现
        /// <summary>
        /// A CreateArmy step with a PanelName marches an army spawned earlier and later loads
        /// battle data named by that PanelName. Without a PanelName it spawns a new army. For the
        /// march case, the overlay is opened with the step info.
        /// </summary>
        private void OnCreateArmy()
        {
            if (!string.IsNullOrEmpty(mCurGuideStepInfo.PanelName))
            {
                VarStore varStorePanel = VarStore.CreateVarStore();
                varStorePanel.AddObject(mCurGuideStepInfo);

                if (!API.UIService.StateRunning<GuidePanelService>())
                {
                    API.UIService.OpenGround<GuidePanelService>(varStorePanel);
                }

                MarchArmy();
                return;

            }

            CreateArmy();
        }

        /// <summary>
        /// Sends the army recorded under the step's Pos from that tile to the tile given by
        /// GuideValue, both as offsets from the main city. It draws the path, makes the map follow
        /// the army, and after the march time switches to the scripted battle through OnFightScene.
        /// </summary>
        private void MarchArmy()
        {
            if (mMarchObjList == null)
            {
                LogHelper.LogWarning("mMarchObjList is NULL by index = " + mCurGuideStepInfo.Index);
                return;
            }

            // The MarchObject and its formation must both exist for this Pos, and the world scene
            // must be running. Otherwise it warns and the guide stays on this step.
            if (!mMarchObjList.ContainsKey(mCurGuideStepInfo.Pos) || !guideArmyList.ContainsKey(mCurGuideStepInfo.Pos))
            {
                LogHelper.LogWarning("MarchObject is NULL by pos = " + mCurGuideStepInfo.Pos);
                return;
            }

            if (!API.SceneService.StateRunning<WorldSceneService>())
            {
                LogHelper.LogWarning("WorldSceneService is NULL by index = " + mCurGuideStepInfo.Index);
                return;
            }

            armyObject = mMarchObjList[mCurGuideStepInfo.Pos];
            var controllerArray = armyObject.armyControllers;

            // Tile offsets are added to the main city's tile before conversion to UI positions.
            // Example: with the city at (100, 200), Pos (2, -1) starts at tile (102, 199).
            var vectorPos = new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y) + mCurGuideStepInfo.Pos;
            var guideValue = new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y) + API.StringHelper.ParseVector2(mCurGuideStepInfo.GuideValue);

            vectorPos = WorldMapManager.Instance.TileMap.GetUIPosByData((int)vectorPos.x, (int)vectorPos.y);
            guideValue = WorldMapManager.Instance.TileMap.GetUIPosByData((int)guideValue.x, (int)guideValue.y);

            // Every soldier controller plays Run along the same start and target positions.
            for (int i = 0; i < controllerArray.Count; i++)
            {
                controllerArray[i].Play("Run", vectorPos, guideValue, true);
            }

            MarchInfo mInfo = new MarchInfo();
            // ButtonPath is reused as an integer for three things. It is the march time added to
            // the server timestamp, the timer delay before OnFightScene, and the arrow choice (1
            // gives the red arrow, any other value green).
            int num = API.StringHelper.IntParse(mCurGuideStepInfo.ButtonPath, 0);
            var times = new List<long>();
            times.Add(API.GameTime.GetServerTimestamp);
            times.Add(API.GameTime.GetServerTimestamp + num);
            mInfo.times = times;
            // The army ID packs the converted target position's x and y, each cast to ushort,
            // through MathTools.SpellInt.
            uint uArmyId = MathTools.SpellInt((ushort)guideValue.x, (ushort)guideValue.y);
            GameObject obj = guideArmyList[mCurGuideStepInfo.Pos];
            armyObject.Create(mInfo, obj.transform, uArmyId);
            Vector3[] paths = new Vector3[] { vectorPos, guideValue };
            string textureName = string.Empty;
            if (API.StringHelper.IntParse(mCurGuideStepInfo.ButtonPath, 0) != 1)
            {
                textureName = API.StringHelper.StringBuilder(ResourceDefine.TexturesPaths, "GreenArrow");
            }
            else
            {
                textureName = API.StringHelper.StringBuilder(ResourceDefine.TexturesPaths, "RedArrow");
            }
            // The world scene's march helper draws the path. The path and its two points are
            // stored on the army before Begin starts the march.
            armyObject.path = API.SceneService.Get<WorldSceneService>().mWorldMarch.CreateMovePathsByArray(paths, textureName);

            armyObject.paths = paths;
            armyObject.Begin();

            // The world map camera follows the army while it marches.
            WorldMapManager.Instance.Follow(armyObject.follow.transform);

            VarStore v = VarStore.CreateVarStore();
            v.AddObject(obj);

            API.Sound.PlayUIAudio("UI_Procession");
            // This timer uses the shared key, so FightEnd will not advance the guide while it
            // exists.
            Helper.Timer.CreateNormalTimer(strGuideTimerKey, num, OnFightScene, v);
        }

        /// <summary>
        /// Destroys the marching formation and builds a battle report from the recorded guide data.
        /// It sends Scene_Switch with the report and moves on to the next step at once, without
        /// waiting for the scene.
        /// </summary>
        private void OnFightScene(VarStore varStore)
        {
            GameObject army = varStore.GetObject() as GameObject;
            Helper.Asset.Destroy(army);

            if (mLocalSecretMsg == null)
            {
                mLocalSecretMsg = new LocalSecretMsg();
            }

            // A missing data file ends the whole guide.
            VarStore var = mLocalSecretMsg.LoadGuideDataFile(mCurGuideStepInfo.PanelName);

            if (var == null)
            {
                LogHelper.LogError("LoadGuideDataFile is NULL at id =" + mCurGuideInfo.ID + "...index = " + mCurGuideStepInfo.Index);
                OnEndGuide();
                return;
            }
            // The read cursor is rewound first. Fields are read in stored order: against log, log
            // UID, victory, enemy guild name, enemy scout remains, own scout remains.
            var.Position = 0;
            BattleReportUnit unit = new BattleReportUnit();
            string againstLog = var.GetString();
            unit.SetItemInfo(againstLog, true);
            string log_uid = var.GetString();
            int victory = var.GetInt();
            unit.mBrrColResult = victory;//ColResult
            // Battle dialog lines are chosen by the same PanelName and the role's inner-city
            // style.
            DGuideBattleDialogSer ser = API.Serial.GetXmlSerializer<DGuideBattleDialogSer>(string.Empty);
            DGuideBattleDialogInfo dialogInfo = ser.GetData(mCurGuideStepInfo.PanelName, API.Role.InnerCityStyle);
            unit.mstrBrrColEnemyGuildName = string.Empty;
            unit.mstrBrrColRoleGuildName = string.Empty;
            string guildName_Enemy = var.GetString();
            string scoutRemains_Enemy = var.GetString();
            string scoutRemains_Self = var.GetString();

            // Scene_Switch payload, in order: the leading int 3, the UID, victory, the three
            // strings, the report unit, the int 7 and the dialog info.
            VarStore vars = VarStore.CreateVarStore();
            vars.AddInt(3);
            vars.AddString(log_uid);
            vars.AddInt(victory);
            vars.AddString(guildName_Enemy);
            vars.AddString(scoutRemains_Enemy);
            vars.AddString(scoutRemains_Self);

            vars.AddObject(unit);

            vars.AddInt(7);
            vars.AddObject(dialogInfo);

            API.Event.Send(Civilization.Launch.Event.EventDefine.Scene_Switch, vars);

            PerformGuide();

        }

        /// <summary>
        /// 创建新的军队
        /// </summary>
        private void CreateArmy()
        {
            // The step is captured locally because the spawn runs frames later. By then,
            // PerformGuide at the end of this method has already replaced mCurGuideStepInfo.
            GuidestepInfo stepInfo = mCurGuideStepInfo;

            DelayDoSthDelegate del = (VarStore v) =>
            {
                if (mMarchObjList == null)
                {
                    mMarchObjList = new Dictionary<Vector2, MarchObject>();
                }
                if (guideArmyList == null)
                {
                    guideArmyList = new Dictionary<Vector2, GameObject>();
                }


                // GuideValue lists soldier types. It must have exactly 3 or 5 comma-separated
                // entries; anything else ends the guide.
                string[] guideValue = API.StringHelper.Split(stepInfo.GuideValue, ',');
                int countN = guideValue.Length;
                if (countN != 3 && countN != 5)
                {
                    LogHelper.LogWarning("guideStepInfo.GuideValue is error by index = " + stepInfo.Index);
                    OnEndGuide();
                    return;
                }

                var mainCityPos = API.Role.MainCityPos;
                // Pos is the start offset and Size the end offset from the main city tile. Both
                // are converted to UI and then world positions, and the facing angle is taken
                // between them.
                var vectorPos = new Vector2(mainCityPos.x, mainCityPos.y) + stepInfo.Pos;
                var guideValuePos = new Vector2(mainCityPos.x, mainCityPos.y) + stepInfo.Size;
                Vector2 beginPos = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.GetUIPosByData((int)vectorPos.x, (int)vectorPos.y);
                Vector2 endPos = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.GetUIPosByData((int)guideValuePos.x, (int)guideValuePos.y);
                Vector3 begin = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.UIPosToWorldPos(beginPos);
                Vector3 end = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.UIPosToWorldPos(endPos);
                float angle = MathTools.GetAngle(begin, end);
                // The style flag starts true for inner-city style 0 and picks entries from
                // GuideValue before Desc can change it.
                bool bFlag = API.Role.InnerCityStyle == 0 ? true : false;
                var list = new List<Civilization.Launch.Define.GameDefine.SoldierType>();
                // With 5 entries, the first three are used plus one style-specific entry: style 0
                // takes the fifth, other styles the fourth. Example "1,2,3,4,5": style 0 gives
                // 1,2,3,5 and other styles give 1,2,3,4. With 3 entries, all three are used.
                for (int i = 0; i < countN; i++)
                {
                    if (i >= 3 && countN == 5)
                    {
                        list.Add((Civilization.Launch.Define.GameDefine.SoldierType)API.StringHelper.IntParse(guideValue[bFlag ? 4 : 3]));
                        break;
                    }
                    list.Add((Civilization.Launch.Define.GameDefine.SoldierType)API.StringHelper.IntParse(guideValue[i]));
                }
                GameObject parent = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.TileMap.GetCustomLayer("March", 50);
                GameObject formation = new GameObject("GuideArmy_" + stepInfo.Index);
                formation.transform.SetParent(parent.transform);
                formation.transform.position = Vector3.zero;
                formation.transform.localScale = Vector3.one;
                formation.transform.localRotation = Quaternion.identity;
                armyObject = new MarchObject();
                // A Desc that splits on ';' into exactly two parts can override the style flag.
                // For style 0 it stays true only if the second part is "Euro". For other styles it
                // becomes true unless the first part is "Asia".
                string[] descs = stepInfo.Desc.Split(';');
                if (descs != null && descs.Length == 2)
                {
                    if (bFlag)
                    {
                        bFlag = descs[1] == "Euro" ? true : false;
                    }
                    else
                    {
                        bFlag = descs[0] == "Asia" ? false : true;
                    }
                }
                // The soldiers are created facing from start to end. A ButtonPath equal to 1
                // passes false as the fourth CreateSoldier argument; any other value passes true.
                List<MapArmyController> controllerList = armyObject.CreateSoldier(formation, list.ToArray(), Civilization.Launch.Tools.MathTools.GetAnimationNormalByPos(begin, end), API.StringHelper.IntParse(stepInfo.ButtonPath) == 1 ? false : true, bFlag);


                var dir = Civilization.Launch.Tools.MathTools.GetAnimationNormalByPos(begin, end);
                for (int i = 0; i < controllerList.Count; i++)
                {
                    var controller = controllerList[i];
                    if (controller == null)
                    {
                        continue;
                    }
                    // Each soldier is put in the Stand animation, facing the start-to-end
                    // direction.
                    controller.Play("Stand");
                    controller.Play(dir);
                }

                armyObject.TransformModel(vectorPos, begin, end);
                // Formation offsets are rotated by the angle around z and scaled by 0.7, then
                // placed relative to the start point.
                Matrix4x4 matrixArmy = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one * 0.7f);
                for (int i = 0; i < controllerList.Count; i++)
                {
                    MapArmyController tem = controllerList[i];
                    if (tem == null)
                    {
                        continue;
                    }
                    tem.martixFormationPos = matrixArmy.MultiplyPoint3x4(tem.formationPos);
                    tem.gameObject.transform.position = tem.martixFormationPos + begin;
                }
                // The first army created for a given Pos is kept while its formation still
                // exists. A later CreateArmy at the same Pos replaces a destroyed entry.
                bool bReplace = !guideArmyList.ContainsKey(stepInfo.Pos) || guideArmyList[stepInfo.Pos] == null;
                if (bReplace)
                {
                    guideArmyList[stepInfo.Pos] = formation;
                }
                if (bReplace || !mMarchObjList.ContainsKey(stepInfo.Pos))
                {
                    mMarchObjList[stepInfo.Pos] = armyObject;
                }
            };

            VarStore vars = VarStore.CreateVarStore();
            vars.AddDelegate(del);
            // The spawn waits 5 + Index frames. Example: a step with Index 3 spawns after 8
            // frames, so steps with different Index values spawn on different frames.
            API.NextFrame.Add(5 + stepInfo.Index, DelayDoSth, vars);

            // The guide advances immediately, without waiting for the spawn.
            PerformGuide();
        }

        private void CreateColumn(GameObject formation, int type, float _x, Vector3 pos, ref List<MapArmyController> list)
        {
            float _z = 0.15f;
            int index = 0;
            for (int i = 0; i < 3; i++)
            {
                index++;
                MapArmyController controller = new MapArmyController(false, (Civilization.Launch.Define.GameDefine.SoldierType)type, true, formation.transform, new Vector3(300, 600, 300) * 0.7f);
                controller.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);

                controller.gameObject.transform.position = new Vector3(_x, _z, 0) + pos;
                controller.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 45);
                controller.attackType = MapArmyController.AttackType.Melee;
                controller.attackManager = new MarchAttackManager();
                controller.SetSpeed(2f);
                controller.Init();
                controller.direction = (Civilization.Launch.Define.GameDefine.Direction)(this.mCurGuideStepInfo.GuideDirection);
                controller.Play("Stand");
                _z -= 0.15f;
                list.Add(controller);
            }
        }
        #endregion

        #region 切换场景
        /// <summary>
        /// Waits for the reverse play-complete effect before advancing. OnEffectPlayComplete
        /// removes the listener.
        /// </summary>
        private void OnChangeScene()
        {
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
        }
        private void OnChangeSceneResultHandler(ObjectEvent oEvent)
        {
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Scene_Switch_Result, OnChangeSceneResultHandler);
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                SceneManager.SceneType sType = (SceneManager.SceneType)oEvent.data.GetInt(0);
                bool bFlag = oEvent.data.GetBool(1);
                if (!API.UIService.StateRunning<GuidePanelService>())
                {
                    API.UIService.OpenGround<GuidePanelService>();
                }

                if (!bFlag)
                {
                    mGuideStep -= 2;
                    PerformGuide();
                }
                else
                {
                    PerformGuide();
                }
            }

        }
        /// <summary>
        /// Reopens the overlay, unhooks itself, cancels any guide timer and enters the next step.
        /// </summary>
        private void OnEffectPlayComplete(ObjectEvent oEvent)
        {
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }
            PerformGuide();
        }
        #endregion

        #region 战斗
        /// <summary>
        /// Battle steps wait for the fight to end or stop. Both events share the FightEnd handler.
        /// </summary>
        private void OnGuideFightScence()
        {
            API.Event.Add(Civilization.Launch.Event.EventDefine.Fight_End, FightEnd);
            API.Event.Add(Civilization.Launch.Event.EventDefine.Fight_Stop, FightEnd);
        }

        private void FightEnd(ObjectEvent oEvent)
        {
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_End, FightEnd);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_Stop, FightEnd);
            // If a guide timer still exists, the step is not advanced here.
            if (!Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                PerformGuide();
            }
        }
        #endregion

        #region 内政场景 生产NPC
        /// <summary>
        /// Listens for a click on an in-city unit, then places the NPC highlight. Outside the
        /// main-city scene it defers until the inner NPCs have loaded. In the city it locks the
        /// camera, opens the overlay and polls OnGuideNPC every 0.05 s.
        /// </summary>
        private void OnGuideNPCShow()
        {
            API.Event.Add(Civilization.Launch.Event.EventDefine.BuildOnClick, OnNPCClickHandler);

            if (API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene)
            {
                API.Event.Add(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverseByInnerNpc);
                return;
            }
            SetCaneraAllow(false);

            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }

            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }
            Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.05f, OnGuideNPC);
        }

        /// <summary>
        /// Poll target that retries until MainCitySceneService and its scene helper exist. The
        /// first tick that finds them stops the timer and shows the highlight at the NPC's spawn
        /// point.
        /// </summary>
        private void OnGuideNPC(VarStore varStore)
        {
            mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, ResourceDefine.HEAD_INFO_PANEL));
            // GuideValue must be "npcId,type". Otherwise the tick logs an error and returns.
            string[] guideValueArr = API.StringHelper.Split(mCurGuideStepInfo.GuideValue, ',');
            if (guideValueArr == null || guideValueArr.Length != 2)
            {
                LogHelper.LogError("GuideValue is NULL at GuideManager.OnGuideNPC() by id=" + mCurGuideInfo.ID + "...index = " + mCurGuideStepInfo.Index);
                return;
            }
            int npcID;
            npcID = API.StringHelper.IntParse(guideValueArr[0]);
            string npcType = guideValueArr[1];
            MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();

            if (mainCitySceneService != null && mainCitySceneService.SceneHelper != null)
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
                Vector3 firstLoadPosition = mainCitySceneService.SceneHelper.GetNpcBronPosition(npcID);

                float height = 0;
                float width = 0;
                Vector2 pospp = Vector2.zero;
                Vector3 posScreen = API.Camera.MainCityCamera.WorldToScreenPoint(firstLoadPosition);
                Vector2 posLocal;
                // The screen point is converted into the head-info canvas's local space. If
                // conversion fails, the world position is sent as is. Width and height stay 0
                // unless Size is configured.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mPanel.Canvas.transform as RectTransform, posScreen, mPanel.Canvas.worldCamera, out posLocal))
                {
                    firstLoadPosition = pospp = posLocal;
                }

                if (mCurGuideStepInfo.Size != Vector2.zero)
                {
                    height = mCurGuideStepInfo.Size.y;
                    width = mCurGuideStepInfo.Size.x;
                }

                VarStore vars = VarStore.CreateVarStore();
                vars.AddObject(mCurGuideStepInfo);
                vars.AddObject(mPanel);
                vars.AddFloat(height);
                vars.AddFloat(width);
                vars.AddVector3(firstLoadPosition);

                ShowGuidePanel(vars);
            }
        }

        /// <summary>
        /// Only a click on a Character unit finishes the step. Other build clicks are ignored, and
        /// the listener stays attached.
        /// </summary>
        private void OnNPCClickHandler(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null)
            {
                Civilization.Logic.InnerCity.BuildUintType type = (Civilization.Logic.InnerCity.BuildUintType)oEvent.data.GetInt(0);
                if (type == Civilization.Logic.InnerCity.BuildUintType.Character)
                {
                    API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnNPCClickHandler);
                    if (API.UIService.StateRunning<GuidePanelService>())
                    {
                        API.UIService.Get<GuidePanelService>().RemoveGuide(mCurGuideStepInfo);
                    }
                    PerformGuide();
                }
            }

        }

        /// <summary>
        /// Once the inner NPCs have loaded, it reopens the overlay, unhooks itself and starts the
        /// same 0.05 s OnGuideNPC poll.
        /// </summary>
        private void OnEffectPlayCompleteReverseByInnerNpc(ObjectEvent oEvent)
        {
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverseByInnerNpc);
            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }
            Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.05f, OnGuideNPC);
        }
        #endregion

        #region 滑动屏幕
        /// <summary>
        /// Locks the camera and looks for the step's panel. When the panel is missing, it polls
        /// RepeatGetPanel every 0.1 s for up to 10 s, unless a guide timer already exists.
        /// </summary>
        private void OnGuideSlide()
        {
            SetCaneraAllow(false);

            mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, mCurGuideStepInfo.PanelName));
            if (mPanel == null)
            {
                if (!Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    fFindTime = Time.time + 10;
                    Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.1f, RepeatGetPanel);
                }
                return;
            }

            ShowGuideSlide();
        }
        /// <summary>
        /// The drag highlight is shown 0.7 s later, through the shared timer key.
        /// </summary>
        private void ShowGuideSlide()
        {
            Helper.Timer.CreateNormalTimer(strGuideTimerKey, 0.7f, ShowSlide);
        }

        /// <summary>
        /// Finds the drag area at PanelName(Clone)/GuideValue and the button at ButtonPath. It
        /// disables that button and sends both rectangles to the overlay.
        /// </summary>
        private void ShowSlide(VarStore vars)
        {
            mDragHandler = API.UITools.GetChild<DragHandler>(API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.GuideValue));
            if (mDragHandler == null)
            {
                LogHelper.LogError("DragHandler is NULL at GuideManager.ShowGuideClick() by index =" + mCurGuideStepInfo.Index);
                return;
            }
            // With Mask set, finishing a drag completes the step.
            if (mCurGuideStepInfo.Mask)
            {
                mDragHandler.Logic.AddEventListener((int)EventTouchType.ON_DRAG_END, OnSentCompleteSlideGuide);
            }

            Button button = GetButtonByStepInfoBtnPath();
            if (button != null)
            {
                button.enabled = false;
            }

            float height = 0f;
            float width = 0f;
            Vector3 pos = Vector3.zero;
            RectTransform rtt = mDragHandler.GetComponent<RectTransform>();
            height = rtt.rect.height;
            width = rtt.rect.width;

            pos = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mDragHandler.transform).center;


            // The first five payload entries describe the drag area in the usual order. The
            // button's height, width and centre follow as three more entries.
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mCurGuideStepInfo);
            var.AddObject(mPanel);
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);


            // Without the button nothing is shown, even though the drag area was found.
            rtt = button != null ? button.GetComponent<RectTransform>() : null;
            if (rtt == null)
            {
                LogHelper.LogError("RectTransform is NULL at GuideManager.ShowGuideClick() by index =" + mCurGuideStepInfo.Index);
                return;
            }
            // An enclosing CScrollRect is disabled during the step and kept so that
            // OnSentCompleteSlideGuide can re-enable it.
            var scrollRect = rtt.GetComponentInParent<CScrollRect>();
            if (scrollRect != null)
            {
                mCScrollRect = scrollRect;
                scrollRect.enabled = false;
            }

            height = rtt.rect.height;
            width = rtt.rect.width;

            // The button's centre comes from CalculateRelativeRect, and its size from its own
            // rect.
            pos = CalculateRelativeRect(mPanel.Canvas.transform, rtt.transform).center;
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);

            ShowGuidePanel(var);
        }

        /// <summary>
        /// Resolves the step's target button under PanelName(Clone)/ButtonPath. Returns null when
        /// there is no step or nothing matches.
        /// </summary>
        private Button GetButtonByStepInfoBtnPath()
        {
            if (mCurGuideStepInfo == null)
            {
                return null;
            }

            Button button = null;

            // Paths inside the general scroll view pick a hero card instead of a fixed button.
            // Candidates are HeroItems whose name is a known general UID and whose general has no
            // army ID. The last candidate wins, except that the first one whose general has
            // nSoldier 2 stops the search.
            if (mCurGuideStepInfo.ButtonPath.Contains("UI/GeneralScrollView/ViewPort/Content"))
            {
                var generalService = API.DataService.Get<GeneralInfoService>();

                var heroGlobalTransform = API.UITools.GetChild<RectTransform>(API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.ButtonPath));

                if (heroGlobalTransform != null && generalService != null)
                {
                    var heroItems = heroGlobalTransform.GetComponentsInChildren<HeroItem>();
                    if (heroItems != null)
                    {
                        foreach (var hero in heroItems)
                        {
                            var general = generalService.GetGeneralByUID(hero.name);
                            if (general == null)
                            {
                                continue;
                            }

                            if (hero.mGeneral != null && string.IsNullOrEmpty(hero.mGeneral.strArmyID))
                            {
                                button = hero.GetComponent<Button>();
                                if (general.nSoldier == 2)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Other paths use the Button on the object itself, or failing that the first
                // Button among its children.
                GameObject buttonObj = API.UITools.GetChild(API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.ButtonPath));
                if (buttonObj != null)
                {
                    button = buttonObj.GetComponent<Button>();
                    if (button == null)
                    {
                        button = buttonObj.GetComponentInChildren<Button>();
                    }
                }
            }

            return button;
        }

        /// <summary>
        /// Returns the bounds of a RectTransform's four world corners in root's local space, taken
        /// as the min and max over the corners. Example: local corners from (-50, -20) to (50, 20)
        /// give x -50, y -20, width 100, height 40 and centre (0, 0). A child that is not a
        /// RectTransform gives an empty rect at the origin, and z is dropped.
        /// </summary>
        public static Rect CalculateRelativeRect(Transform root, Transform child)
        {
            RectTransform rect = child as RectTransform;
            if (null == rect)
            {
                return new Rect(Vector3.zero, Vector3.zero);
            }

            Vector3 lowerLeft = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 upperRight = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Matrix4x4 toLocal = root.worldToLocalMatrix;

            Vector3[] v = new Vector3[4];
            rect.GetWorldCorners(v);

            for (int i = 0; i < 4; ++i)
            {
                Vector3 localCorner = toLocal.MultiplyPoint3x4(v[i]);
                lowerLeft = Vector3.Min(localCorner, lowerLeft);
                upperRight = Vector3.Max(localCorner, upperRight);
            }
            return new Rect(lowerLeft, upperRight - lowerLeft);
        }

        /// <summary>
        /// Handles drag completion. It removes the highlight, detaches from the DragHandler,
        /// re-enables the scroll view and enters the next step.
        /// </summary>
        private void OnSentCompleteSlideGuide(BubbleEventBase bEvent)
        {
            if (API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.Get<GuidePanelService>().RemoveGuide(mCurGuideStepInfo);

            }

            if (mDragHandler != null)
            {
                mDragHandler.Logic.RemoveEventListener((int)EventTouchType.ON_DRAG_END, OnSentCompleteSlideGuide);
                mDragHandler = null;
            }

            if (mCScrollRect != null)
            {
                mCScrollRect.enabled = true;
                mCScrollRect = null;
            }

            PerformGuide();
        }

        #endregion

        #region 内城内政
        /// <summary>
        /// Opens the overlay, locks the camera and waits for a building click to finish the step.
        /// Outside the main city it waits for the inner NPCs to load. In the city it places the
        /// building highlight through a 0.05 s timer.
        /// </summary>
        private void OnGuideInnerBuild()
        {
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }
            SetCaneraAllow(false);
            API.Event.Add(Civilization.Launch.Event.EventDefine.BuildOnClick, OnBuildClickHandler);

            if (API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene)
            {
                API.Event.Add(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverse);
                return;
            }

            Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.05f, OnGuideInnerBuildByShowGuildPanel);
        }

        private void GotoInnerCity()
        {
            GuideInfo guideInfo = mGuideSer.GetGuideInfoById(nGotoInnerCityGuideID);
            if (guideInfo == null)
            {
                LogHelper.LogError("GuideInfo is NULL at GuideDataService.GotoInnerCity() by ID=" + nGotoInnerCityGuideID);
                return;
            }

            GuidestepInfo guidestepInfo = guideInfo.Arrays[0];
            mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, guidestepInfo.PanelName));
            if (mPanel == null)
            {
                LogHelper.LogError("mPanel is NULL at GuideManager.GotoInnerCity() by index =" + nGotoInnerCityGuideID);
                return;
            }

            mButton = API.UITools.GetChild<Button>(API.StringHelper.StringBuilder(guidestepInfo.PanelName, "(Clone)/", guidestepInfo.ButtonPath));
            if (mButton == null)
            {
                LogHelper.LogError("Button is NULL at GuideManager.GotoInnerCity() by index =" + nGotoInnerCityGuideID);
                return;
            }

            float height = 0f;
            float width = 0f;
            Vector3 pos = Vector3.zero;
            var rrtt = mButton.GetComponent<RectTransform>();
            Vector3 vectortt = rrtt.TransformPoint(rrtt.localPosition);
            if (guidestepInfo.Size != Vector2.zero)
            {
                height = guidestepInfo.Size.y;
                width = guidestepInfo.Size.x;
            }
            else
            {
                Bounds bounts = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform);
                height = bounts.extents.y * 2;
                width = bounts.extents.x * 2;
            }
            if (guidestepInfo.Pos != Vector2.zero)
            {
                pos = new Vector3(guidestepInfo.Pos.x, guidestepInfo.Pos.y, 0);
            }
            else
            {
                pos = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform).center;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddObject(guidestepInfo);
            var.AddObject(mPanel);
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);


            ShowGuidePanel(var);
        }

        /// <summary>
        /// Turns pan and zoom on or off for both the main-city RTS camera (adding the controller if
        /// missing) and the world map. Guide steps pass false, and OnEndGuide passes true.
        /// </summary>
        private void SetCaneraAllow(bool bFlag)
        {
            Camera camera = API.Camera.MainCityCamera;
            if (camera != null)
            {
                Civilization.Logic.InnerCity.RtsCameraControl cameraControl = camera.GetComponent<Civilization.Logic.InnerCity.RtsCameraControl>();

                if (cameraControl == null)
                {
                    cameraControl = camera.gameObject.AddComponent<Civilization.Logic.InnerCity.RtsCameraControl>();
                }

                if (cameraControl != null)
                {
                    cameraControl.SetAllowPan(bFlag);
                    cameraControl.SetAllowZoom(bFlag);
                }
            }

            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.AllowMousePan(bFlag);
            }

            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.AllowZoom(bFlag);
            }
        }

        private void RepeatGuideInner(VarStore varStore)
        {
            if (Time.time > fFindTime)
            {
                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }

                OnEndGuide();
            }
        }

        /// <summary>
        /// Timer target that stops the timer on its first tick, so it acts as a one-shot delay. The
        /// chunk ID comes from GuideValue; the chunk is projected through the main-city camera onto
        /// the head-info canvas and highlighted with its own size unless Size overrides it.
        /// </summary>
        private void OnGuideInnerBuildByShowGuildPanel(VarStore varStore)
        {
            mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, ResourceDefine.HEAD_INFO_PANEL));
            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }

            int id = API.StringHelper.IntParse(mCurGuideStepInfo.GuideValue);


            InnerCityChunkInfo chunk = InnerCityChunkSer.GetInnerCityChunkInfo(id);
            if (chunk == null)
            {
                LogHelper.LogError("InnerCityChunkInfo is NULL at GuideManager.OnGuideInnerBuildByShowGuildPanel() by ID=" + id);
                return;
            }

            Vector3 pos = Vector3.zero;
            Vector3 posOri = API.Camera.MainCityCamera.WorldToScreenPoint(chunk.ModelPosition);
            Vector2 posLocal;
            // If the conversion fails, the position stays at zero.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mPanel.Canvas.transform as RectTransform, posOri, mPanel.Canvas.worldCamera, out posLocal))
            {
                pos = new Vector3(posLocal.x, posLocal.y, 0);
            }

            float height = chunk.Height;
            float width = chunk.Width;
            if (mCurGuideStepInfo.Size != Vector2.zero)
            {
                height = mCurGuideStepInfo.Size.y;
                width = mCurGuideStepInfo.Size.x;
            }


            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mCurGuideStepInfo);
            var.AddObject(mPanel);
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);


            ShowGuidePanel(var);
        }

        /// <summary>
        /// For InnerBuild and NPC steps, stops the building-click handler from advancing the guide.
        /// </summary>
        public void RemoveHandler()
        {
            if (mCurGuideStepInfo != null)
            {
                if (mCurGuideStepInfo.GuideType == (int)GuideType.InnerBuild
                    || mCurGuideStepInfo.GuideType == (int)GuideType.NPC)
                {
                    API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnBuildClickHandler);
                }
            }
        }

        /// <summary>
        /// Opens the overlay if needed, then hands it the payload.
        /// </summary>
        private void ShowGuidePanel(VarStore var)
        {
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }

            API.UIService.Get<GuidePanelService>().ShowGuide(var);
        }

        /// <summary>
        /// In the main and main-city scenes, the overlay is opened if missing and set to pass or
        /// block clicks. In other scenes, an existing overlay is set to pass clicks and none is
        /// opened.
        /// </summary>
        private void RefreshClickStateInGuidePanel(bool bCanClick)
        {
            var guideService = API.UIService.Get<GuidePanelService>();
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene || API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                //null判断
                if (guideService == null)
                {
                    API.UIService.OpenGround<GuidePanelService>();
                }
                guideService = API.UIService.Get<GuidePanelService>();
                if (guideService == null)
                {
                    return;
                }
                if (bCanClick)
                {
                    guideService.CanClick();
                }
                else
                {
                    guideService.CantClick();
                }
            }
            else if (guideService != null)
            {
                guideService.CanClick();
            }
        }
        #endregion

        #region 世界地图
        /// <summary>
        /// Any building click that carries event data finishes the step. The unit type read here
        /// does not change that.
        /// </summary>
        private void OnBuildClickHandler(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null)
            {
                Civilization.Logic.InnerCity.BuildUintType type = (Civilization.Logic.InnerCity.BuildUintType)oEvent.data.GetInt(0);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnBuildClickHandler);
                if (API.UIService.StateRunning<GuidePanelService>())
                {
                    API.UIService.Get<GuidePanelService>().RemoveGuide(mCurGuideStepInfo);
                }

                PerformGuide();
            }

        }

        /// <summary>
        /// Registered for OnInnerNpcLoadComplete. Once the inner NPCs load, it unhooks itself and
        /// places the building highlight on the first tick of a 0.5 s timer.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverse);
            Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.5f, OnGuideInnerBuildByShowGuildPanel);
        }

        /// <summary>
        /// Highlights a world-map area on whichever panel mPanel last held. The area defaults to
        /// 100 by 100 at the origin unless Size or Pos is configured. With Mask set, a tile click
        /// finishes the step.
        /// </summary>
        private void OnGuideWorldMap()
        {
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }

            SetCaneraAllow(false);

            float height = 100;
            float width = 100;
            if (mCurGuideStepInfo.Size != Vector2.zero)
            {
                height = mCurGuideStepInfo.Size.y;
                width = mCurGuideStepInfo.Size.x;
            }

            Vector3 pos = Vector3.zero;
            if (mCurGuideStepInfo.Pos != Vector2.zero)
            {
                pos = mCurGuideStepInfo.Pos;
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mCurGuideStepInfo);
            var.AddObject(mPanel);
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);

            ShowGuidePanel(var);

            if (mCurGuideStepInfo.Mask)
            {
                API.Event.Add(Civilization.Launch.Event.EventDefine.OnClickTile, OnClickTileHandle);
            }
        }

        /// <summary>
        /// Any tile click finishes the step. The listener is removed first, so one click advances
        /// the guide only once.
        /// </summary>
        private void OnClickTileHandle(ObjectEvent oEvent)
        {
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnClickTile, OnClickTileHandle);

            if (API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.Get<GuidePanelService>().RemoveGuide(mCurGuideStepInfo);
            }
            PerformGuide();
        }
        #endregion

        #region 点击
        /// <summary>
        /// Locks the camera, opens the overlay and waits for the step's panel to be shown. A
        /// missing or hidden panel is polled every 0.1 s for up to 15 s. A ready panel gets its
        /// highlight after 2 frames, or after DelayedTime seconds through the timer.
        /// </summary>
        private void OnGuideClick()
        {
            SetCaneraAllow(false);
            if (!API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.OpenGround<GuidePanelService>();
            }

            mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, mCurGuideStepInfo.PanelName));
            if (mPanel == null || !mPanel.IsShow())
            {
                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }
                fFindTime = Time.time + 15;
                Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.1f, RepeatGetPanel);
                return;
            }

            if (mCurGuideStepInfo.DelayedTime == 0)
            {
                API.NextFrame.Add(2, ShowGuideClick);
            }
            else
            {
                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }

                Helper.Timer.CreateNormalTimer(strGuideTimerKey, mCurGuideStepInfo.DelayedTime, ShowGuideClick);
            }
        }

        /// <summary>
        /// Cancels any queued or timed call of itself first, so several triggers collapse into one
        /// highlight. A panel whose Canvas is null ends the guide. A missing button starts a 0.1 s
        /// poll that gives up after 3 s.
        /// </summary>
        private void ShowGuideClick(VarStore vars)
        {
            API.NextFrame.Remove(ShowGuideClick);

            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }

            if (mPanel.Canvas == null)
            {
                LogHelper.LogError("Button is NULL at GuideManager.ShowGuideClick() by index =" + mCurGuideStepInfo.Index + ",ID =" + mCurGuideInfo.ID + "path:" + mCurGuideStepInfo.PanelName + "/" + mCurGuideStepInfo.ButtonPath);
                OnEndGuide();
                return;
            }

            mButton = GetButtonByStepInfoBtnPath();
            if (mButton == null)
            {
                fFindButtonTime = Time.time + 3;
                Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.1f, RepeatGetButton);
                return;
            }
            // With Mask set, the button's click finishes the step. The listener is removed before
            // it is added, so a repeat call does not attach it twice.
            if (mCurGuideStepInfo.Mask)
            {
                mButton.onClick.RemoveListener(OnSentCompleteClickGuide);
                mButton.onClick.AddListener(OnSentCompleteClickGuide);
            }

            float height = 0f;
            float width = 0f;
            Vector3 pos = Vector3.zero;
            var rtt = mButton.GetComponent<RectTransform>();
            Vector3 vectortt = rtt.TransformPoint(rtt.localPosition);
            if (mCurGuideStepInfo.Size != Vector2.zero)
            {
                height = mCurGuideStepInfo.Size.y;
                width = mCurGuideStepInfo.Size.x;
            }
            else
            {
                Bounds bounts = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform);
                height = bounts.extents.y * 2;
                width = bounts.extents.x * 2;
            }
            if (mCurGuideStepInfo.Pos != Vector2.zero)
            {
                pos = new Vector3(mCurGuideStepInfo.Pos.x, mCurGuideStepInfo.Pos.y, 0);
            }
            else
            {
                pos = RectTransformUtility.CalculateRelativeRectTransformBounds(mPanel.Canvas.transform, mButton.transform).center;
                // For guide 14, step Index 16, the computed centre is shifted by (-25, 14).
                if (mGuideID == 14 && mCurGuideStepInfo.Index == 16)
                {
                    pos += new Vector3(-25f, 14f, 0);
                }
            }
            // A zero size is retried after 2 frames, with no limit on retries.
            if (height == 0 || width == 0)
            {
                LogHelper.LogWarning(" id = " + mCurGuideStepInfo.Index + ",height = " + height + ",width = " + width);
                API.NextFrame.Add(2, ShowGuideClick);
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(mCurGuideStepInfo);
            var.AddObject(mPanel);
            var.AddFloat(height);
            var.AddFloat(width);
            var.AddVector3(pos);

            ShowGuidePanel(var);
        }

        /// <summary>
        /// Handles click completion. mGuideStep is reset from the step's Index before advancing:
        /// with Index 7, PerformGuide enters step 8 and reads Arrays[7]. The button listener is
        /// removed and mButton cleared.
        /// </summary>
        private void OnSentCompleteClickGuide()
        {
            if (API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.Get<GuidePanelService>().RemoveGuide(mCurGuideStepInfo);
            }

            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnSentCompleteClickGuide);
                mButton = null;
            }
            if (mCurGuideStepInfo != null)
            {
                mGuideStep = mCurGuideStepInfo.Index;
            }
            PerformGuide();
        }

        /// <summary>
        /// Poll for the button ShowGuideClick could not find. Once found before fFindButtonTime, it
        /// stops the timer and resumes a Click step after 2 frames or a Slide step through
        /// ShowGuideSlide. After the deadline it logs and ends the guide.
        /// </summary>
        private void RepeatGetButton(VarStore varStore)
        {
            if (Time.time < fFindButtonTime)
            {
                if (mCurGuideStepInfo == null)
                {
                    LogHelper.LogError("mCurGuideStepInfo is NULL at GuideManager.RepeatGetPanel()");
                    OnEndGuide();
                    return;
                }

                mButton = GetButtonByStepInfoBtnPath();
                if (mButton != null)
                {
                    if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                    {
                        Helper.Timer.DestroyTimer(strGuideTimerKey);
                    }


                    if (mCurGuideStepInfo.GuideType == (int)GuideType.Click)
                    {
                        API.NextFrame.Add(2, ShowGuideClick);
                    }
                    else if (mCurGuideStepInfo.GuideType == (int)GuideType.Slide)
                    {
                        ShowGuideSlide();
                    }
                }
            }
            else
            {
                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }

                LogHelper.LogError("Could not find " + API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.ButtonPath) + " at GuideManager.RepeatGetButton()");
                OnEndGuide();
            }
        }

        /// <summary>
        /// Poll for a missing or hidden panel. When the panel shows before fFindTime, it stops the
        /// timer and continues a Click step (after 2 frames or DelayedTime) or a Slide step.
        /// Without step info, or after the deadline, it ends the guide.
        /// </summary>
        private void RepeatGetPanel(VarStore varStore)
        {
            if (Time.time < fFindTime)
            {
                if (mCurGuideStepInfo != null)
                {
                    mPanel = Helper.GUI.GetPanel(API.StringHelper.StringBuilder(ResourceDefine.UI_SCPIRT_NAME_FULL, mCurGuideStepInfo.PanelName));
                    if (mPanel != null && mPanel.IsShow())
                    {
                        if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                        {
                            Helper.Timer.DestroyTimer(strGuideTimerKey);
                        }

                        if (mCurGuideStepInfo.GuideType == (int)GuideType.Click)
                        {
                            if (mCurGuideStepInfo.DelayedTime == 0)
                            {
                                API.NextFrame.Add(2, ShowGuideClick);
                            }
                            else
                            {
                                Helper.Timer.CreateNormalTimer(strGuideTimerKey, mCurGuideStepInfo.DelayedTime, ShowGuideClick);
                            }
                        }
                        else if (mCurGuideStepInfo.GuideType == (int)GuideType.Slide)
                        {
                            ShowGuideSlide();
                        }
                    }
                }
                else
                {
                    LogHelper.LogError("mCurGuideStepInfo is NULL at GuideManager.RepeatGetPanel()");
                    OnEndGuide();
                }
            }
            else
            {
                if (mCurGuideStepInfo != null)
                {
                    LogHelper.LogWarning("Could not find " + mCurGuideStepInfo.PanelName + " at GuideManager.RepeatGetPanel() at PanelName = " + mCurGuideStepInfo.PanelName);
                }

                OnEndGuide();
            }
        }

        /// <summary>
        /// Poll used by dialogue steps raised during a fight. When the main or main-city scene is
        /// current before fFindTime, it stops the timer and opens the dialogue. Past the deadline,
        /// the guide ends.
        /// </summary>
        private void RepeatGetScene(VarStore varStore)
        {
            if (Time.time < fFindTime)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene
                    || API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                    {
                        Helper.Timer.DestroyTimer(strGuideTimerKey);
                    }


                    OnGuideDialogue();
                }
            }
            else
            {
                if (mCurGuideStepInfo != null)
                {
                    LogHelper.LogWarning(" mCurGuideStepInfo.index = " + mCurGuideStepInfo.Index);
                }
                OnEndGuide();
            }
        }

        #endregion

        #region 剧情对话
        /// <summary>
        /// In the fight scene, the dialogue waits and polls every 0.2 s for up to 10 s. Otherwise
        /// the dialogue named by GuideValue is shown in DialoguePanelService, reusing a running
        /// panel. A show listener is then attached to that panel.
        /// </summary>
        private void OnGuideDialogue()
        {
            if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
            {
                fFindTime = Time.time + 10;
                if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
                {
                    Helper.Timer.DestroyTimer(strGuideTimerKey);
                }

                Helper.Timer.CreateRepeatTimer(strGuideTimerKey, 0.2f, RepeatGetScene);
                return;
            }

            var serializer = DSerMgr.Ins.DialogueSer;
            if (serializer == null)
            {
                LogHelper.LogError(" dialogueSer is nil!");
                return;
            }
            VarStore var = VarStore.CreateVarStore();
            var dialogueInfo = serializer.GetDialogueInfoByID(API.StringHelper.IntParse(mCurGuideStepInfo.GuideValue));
            if (dialogueInfo == null)
            {
                LogHelper.LogError(API.StringHelper.StringBuilder("DialogueInfo is NULL at GuideManager.OnGuideDialogue()", "\tGuideValue:", mCurGuideStepInfo.GuideValue));
                // Without dialogue data, the dialogue panel is closed and the guide stays on this
                // step.
                API.UIService.Close<DialoguePanelService>();
                return;
            }
            var.AddObject(dialogueInfo);
            var.AddObject(mCurGuideStepInfo);

            if (API.UIService.StateRunning<DialoguePanelService>())
            {
                API.UIService.Get<DialoguePanelService>().mPanel.OnShow(var);
            }
            else
            {
                API.UIService.OpenGround<DialoguePanelService>(var);
            }

            // mPanel points at the dialogue panel until its show event clears it.
            mPanel = API.UIService.Get<DialoguePanelService>().mPanel;
            mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowDialoguePanelHandler);
        }

        /// <summary>
        /// Runs once per show. It detaches itself, clears mPanel, resets the click count and hooks
        /// the step's button at PanelName(Clone)/ButtonPath, removing the listener first to avoid a
        /// duplicate.
        /// </summary>
        private void OnShowDialoguePanelHandler(BubbleEventBase bEvent)
        {
            mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowDialoguePanelHandler);

            mPanel = null;
            nIndex = 0;

            var button = API.UITools.GetChild<Button>(API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.ButtonPath));
            if (button == null)
            {
                LogHelper.LogError("Button is NULL at GuideManager.OnShowDialoguePanelHandler()");
                return;
            }
            button.onClick.RemoveListener(OnSentCompleteDialogueGuide);
            button.onClick.AddListener(OnSentCompleteDialogueGuide);
        }

        /// <summary>
        /// Counts clicks and advances once the count reaches the dialogue's node count. Example
        /// with three nodes: the third click makes nIndex 3, which is not below 3, so the listener
        /// is removed and the next step starts.
        /// </summary>
        private void OnSentCompleteDialogueGuide()
        {
            nIndex++;

            var serializer = DSerMgr.Ins.DialogueSer;
            if (serializer == null)
            {
                LogHelper.LogError("DialogueSerializer is NULL at GuideManager.OnGuideDialogue()");
                return;
            }
            var dialogueInfo = serializer.GetDialogueInfoByID(API.StringHelper.IntParse(mCurGuideStepInfo.GuideValue));
            if (dialogueInfo == null || dialogueInfo.DiaNodeInfoArr == null)
            {
                LogHelper.LogError("DialogueInfo is NULL at GuideManager.OnGuideDialogue() at GuideValue = " + mCurGuideStepInfo.GuideValue);
                return;
            }

            if (nIndex >= dialogueInfo.DiaNodeInfoArr.Length)
            {
                var button = API.UITools.GetChild<Button>(API.StringHelper.StringBuilder(mCurGuideStepInfo.PanelName, "(Clone)/", mCurGuideStepInfo.ButtonPath));
                if (button != null)
                {
                    button.onClick.RemoveListener(OnSentCompleteDialogueGuide);
                }
                PerformGuide();
            }
        }
        #endregion

        /// <summary>
        /// 延迟发送消息
        /// </summary>
        /// <param name="var"></param>
        private void DelaySendEndGuideToSvr(VarStore var)
        {
            if (API.Role.GuideID != 0 && !API.UIService.StateRunning<GuidePanelService>())
            {
                OnSendEndGuideToSvr();
            }
        }

        /// <summary>
        /// True when the role has a guide ID and no finish marker is stored. Otherwise it logs why
        /// and returns false.
        /// </summary>
        public bool HasGuide()
        {
            string strskip = PlayerPrefs.GetString(API.StringHelper.StringBuilder(strSkipGuideKey, API.Role.UniqueId));
            if (API.Role.GuideID != 0 && string.IsNullOrEmpty(strskip))
            {
                return true;
            }

            LogHelper.Log(API.StringHelper.StringBuilder("不在新手引导里！ ", "\tGuideID: ", API.Role.GuideID.ToString(), "\t strSkipGuide:", strskip, "\t GuideStep: ", API.Role.GuideStep));

            return false;
        }

        /// <summary>
        /// Allows the hero-card panel when there is no guide or the finish marker is stored.
        /// Otherwise it allows it only for guide ID 4 or lower, or for guide 14 and above from step
        /// 2 on. Example: guide 10 gives false, guide 14 at step 1 false, and guide 14 at step 2
        /// true.
        /// </summary>
        public bool CanOpenGetHeroCardPanelWhenGuide()
        {
            string strskip = PlayerPrefs.GetString(API.StringHelper.StringBuilder(strSkipGuideKey, API.Role.UniqueId));
            if (API.Role.GuideID <= 0 || !string.IsNullOrEmpty(strskip))
            {
                return true;
            }
            if ((API.Role.GuideID >= 14 && API.Role.GuideStep >= 2) || API.Role.GuideID <= 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 向服务器发送执行下一个引导
        /// </summary>
        private void OnSendStartGuideID()
        {
            // The log shows the role's stored ID and step, while the message carries this
            // service's mGuideID and mGuideStep.
            LogHelper.LogWarning(API.StringHelper.StringBuilder("向服务器发送执行下一个引导!", "\t GuideID: ", API.Role.GuideID.ToString(), "\t GuideStep: ", API.Role.GuideStep));
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)CS_SUB_MSG.CS_MSG_GUIDE_NEXT_STEP);
            var.AddInt(mGuideID);
            var.AddInt(mGuideStep);
            Helper.Net.SendCustom((int)MsgCustomType.CS_MSG_GUIDE, var);
        }

        /// <summary>
        /// Restores the main panel, kills the guide timer, closes the overlay, unlocks the camera,
        /// and detaches the event handlers and the button listener.
        /// </summary>
        private void OnEndGuide()
        {
            if (API.UIService.StateRunning<MainPanelService>()) { LogHelper.Log(API.StringHelper.StringBuilder("API.UIService.Get<MainPanelService>().SetShowState(true); 2162")); API.UIService.Get<MainPanelService>().SetShowState(true); }

            if (Helper.Timer.IsHaveTimer(strGuideTimerKey))
            {
                Helper.Timer.DestroyTimer(strGuideTimerKey);
            }
            if (API.UIService.StateRunning<GuidePanelService>())
            {
                API.UIService.Close<GuidePanelService>();
            }

            SetCaneraAllow(true);

            API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnBuildClickHandler);

            API.Event.Remove(Civilization.Launch.Event.EventDefine.BuildOnClick, OnNPCClickHandler);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnClickTile, OnClickTileHandle);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_End, FightEnd);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Fight_Stop, FightEnd);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Scene_Switch_Result, OnChangeSceneResultHandler);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverseByInnerNpc);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnInnerNpcLoadComplete, OnEffectPlayCompleteReverse);

            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnSentCompleteClickGuide);
            }

            // Ending inside guide 1's drama skips it instead of stopping. Armies are cleared, the
            // step is set to mNewDrama + 1, and PerformGuide enters mNewDrama + 2; with mNewDrama
            // 10, ending at step 6 continues at step 12, Arrays[11]. That step is above mNewDrama,
            // so if it runs past the end, the nested OnEndGuide takes the reset branch.
            if (bNewDrama)
            {
                ClearCreatArmy();
                mGuideStep = mNewDrama + 1;
                bOverDrama = true;
                PerformGuide();
            }
            else
            {
                // Otherwise the guide state is cleared. mGuideID 0 lets OnGuideIDChange start a
                // new guide.
                mCurGuideStepInfo = null;
                mGuideID = 0;
                mGuideStep = 0;
                bFlagContinueToGuide = false;
            }
        }

        /// <summary>
        /// Destroys every recorded MarchObject and formation GameObject, skipping null entries, and
        /// empties both maps.
        /// </summary>
        private void ClearCreatArmy()
        {
            if (mMarchObjList != null)
            {
                if (mMarchObjList.Count > 0)
                {
                    foreach (KeyValuePair<Vector2, MarchObject> kvs in mMarchObjList)
                    {
                        if (kvs.Value != null)
                        {
                            kvs.Value.Destroy();
                        }
                    }
                    mMarchObjList.Clear();
                }
            }
            if (guideArmyList != null)
            {
                foreach (KeyValuePair<Vector2, GameObject> kvs in guideArmyList)
                {
                    if (kvs.Value != null)
                    {
                        Helper.Asset.Destroy(kvs.Value);
                    }
                }
                guideArmyList.Clear();
            }
        }

        #endregion

        #endregion
    }
}
