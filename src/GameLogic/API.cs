/*
 * Static hub that holds every game manager and tool as a static field, creates them in Create and
 * tears them down in Destroy. Create also builds a GameObject carrying the API component, whose
 * Unity callbacks then drive the per-frame managers. Those callbacks run time, frame, serializer,
 * scene and button-cooldown updates, and treat Escape as a back action or an exit request. Exit
 * and quit handling depends on platform flags: on some platforms it shows an exit or message panel
 * instead of quitting. Total play time is kept in PlayerPrefs under "SaveOldTime" and is updated
 * on a real quit. Pause and resume are reported as an event and to GameDataCollection.
 */
using UnityEngine;
using Civilization.Core.Timer;
using Civilization.GameLogic.Buff;
using Civilization.GameLogic.Manager;
using EffectManager = Civilization.GameLogic.Manager.EffectManager;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Chat;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.SystemSetting;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Rank;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.RedPoint;
using Civilization.Core.Var;
using Civilization.GameLogic.Utils;
using Civilization.Launch.Helpers;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;

namespace Civilization.GameLogic
{
    public class API : MonoBehaviour
    {
        /// <summary>
        /// Set by OnQuitSure before calling Application.Quit, so OnApplicationQuit lets the quit
        /// through instead of cancelling it.
        /// </summary>
        public static bool ForceQuit { get; set; }

        #region >* 实例
        public static TextManager Text;
        public static SerializerManager Serial;
        public static ObjectListenerEvent Event;
        public static SceneManager Scene;
        public static ConnectManager Connect;
        public static NetReciveManager Recived;
        public static GameTime GameTime;
        public static UtilTools Tools;
        public static UIUtilTools UITools;
        public static GoToTools GoToTools;
        public static UIServiceManager UIService;
        public static SceneServiceManager SceneService;
        public static DataServiceManager DataService;
        public static EnterFrame UpdateFrame;
        public static LateEnterFrame LateUpdateFrame;
        public static FixedEnterFrame FixedUpdateFrame;
        public static NextFrame NextFrame;
        public static RolePropertyManager Role;
        public static MapTools MapTools;
        public static MapRelationTools MapRelationTools;
        public static FilterManager mFilterManager;
        public static StringHelper StringHelper;
        public static BuffSystem Buff;
        public static CommonUIHelper CommonUI;
        public static ChatLogic Chat;
        public static ChatDataTool ChatDataTool;
        public static CameraManager Camera;
        public static RankManager Rank;
        public static RedPointManager RedPoint;
        public static ButtonCoolManager ButtonCool;
        public static ThreadPools ThreadPools;
        public static GameFuncManager GameFunc;
        public static SystemSettingManager Setting;
        public static GlobalPoolManager GlobalPool;
        public static CityPoolHelper CityPool;
        /// <summary>
        /// Constructed when the field is initialised rather than in Create, so it exists before
        /// Create runs.
        /// </summary>
        public static SoundManager Sound = new SoundManager();
        public static EffectManager Effect;
        /// <summary>
        /// Unlike the other fields, these three always read through to Helper and are not set or
        /// cleared here.
        /// </summary>
        public static GuiHelper GUI => Helper.GUI;
        public static TimeHelper Timer => Helper.Timer;
        public static NetHelper Net => Helper.Net;
        #endregion

        /// <summary>
        /// Every static field must be assigned before the API component is added below, because
        /// Awake reads UpdateFrame, ButtonCool and Setting.
        /// </summary>
        public static void Create()
        {
            Text = new TextManager();
            Serial = new SerializerManager();
            Event = new ObjectListenerEvent();
            Scene = new SceneManager();
            Connect = new ConnectManager();
            Recived = new NetReciveManager();
            GameTime = new GameTime();
            Tools = new UtilTools();
            UITools = new UIUtilTools();
            UIService = new UIServiceManager();
            SceneService = new SceneServiceManager();
            DataService = new DataServiceManager();
            UpdateFrame = new EnterFrame();
            LateUpdateFrame = new LateEnterFrame();
            FixedUpdateFrame = new FixedEnterFrame();
            NextFrame = new NextFrame();
            Role = new RolePropertyManager();
            MapTools = new MapTools();
            MapRelationTools = new MapRelationTools();
            mFilterManager = new FilterManager();
            StringHelper = new StringHelper();
            Buff = new BuffSystem();
            CommonUI = new CommonUIHelper();
            Chat = new ChatLogic();
            ChatDataTool = new ChatDataTool();
            Camera = new CameraManager();
            Rank = new RankManager();
            RedPoint = new RedPointManager();
            ButtonCool = new ButtonCoolManager();
            GameFunc = new GameFuncManager();
            Setting = new SystemSettingManager();
            GlobalPool = new GlobalPoolManager();
            CityPool = new CityPoolHelper();
            Effect = new EffectManager();
            GoToTools = new GoToTools();
   
            var obj = new GameObject(typeof(API).Name);
            // Adding a component to a newly created, active GameObject runs its Awake right away,
            // inside this call.
            obj.AddComponent<API>();
            // ThreadPools lives on the same GameObject as API, so it is removed with it.
            ThreadPools = obj.AddComponent<ThreadPools>();
        }
        /// <summary>
        /// Shuts managers down first, then removes the Unity objects, then clears the static
        /// fields. The Update methods check for null because these fields can be unset while the
        /// component still exists.
        /// </summary>
        public static void Destroy()
        {
            API.Buff.Destroy();
            API.CommonUI.Close();
            API.Scene.Destory();

            API.Chat.Rest();
            API.ChatDataTool.Clear();
            API.RedPoint.Destroy();

            API.ButtonCool.Clear();
            API.Camera.Destroy();
            API.UIService.StopAllService();
            API.UIService.DestroyAllService();
            API.SceneService.StopAllService();
            API.SceneService.DestroyAllService();
            API.DataService.StopAllService();
            API.DataService.DestroyAllService();
            API.MapTools.Destroy();
            API.MapRelationTools.Destroy();
            API.GameFunc.Destroy();
            API.GlobalPool.Destroy();
            API.CityPool.Destroy();
            API.Text.ClearAllData();
            API.Serial.Destroy();
            API.Event.Destroy();
            API.Connect.Destroy();
            API.Recived.Destroy();
            API.GameTime.Reset();
            API.UpdateFrame.Destroy();
            API.LateUpdateFrame.Destroy();
            API.FixedUpdateFrame.Destroy();
            API.NextFrame.Destroy();
            API.Sound.Destroy();
            API.Rank = null;

            if (API.ThreadPools != null)
            {
                GameObject.Destroy(API.ThreadPools);
            }

            // Finds the object by the same name Create gave it.
            UnityEngine.GameObject apiGo = UnityEngine.GameObject.Find(typeof(API).Name);
            if (apiGo != null)
                UnityEngine.GameObject.Destroy(apiGo);

            API.Buff = null;
            API.CommonUI = null;
            API.Scene = null;
            API.ChatDataTool = null;
            API.Chat = null;
            API.RedPoint = null;
            API.ButtonCool = null;
            API.Camera = null;
            API.UIService = null;
            API.UIService = null;
            API.SceneService = null;
            API.SceneService = null;
            API.DataService = null;
            API.DataService = null;
            API.MapTools = null;
            API.MapRelationTools = null;
            API.GameFunc = null;
            API.GlobalPool = null;
            API.CityPool = null;
            API.Text = null;
            API.Serial = null;
            API.Event = null;
            API.Connect = null;
            API.Recived = null;
            API.GameTime = null;
            API.UpdateFrame = null;
            API.LateUpdateFrame = null;
            API.FixedUpdateFrame = null;
            API.NextFrame = null;
            API.mFilterManager = null;
            API.StringHelper = null;
            API.Setting = null;
            API.Role = null;
            API.Tools = null;
            API.UITools = null;
            API.GoToTools = null;
        }

        #region 生命周期事件
        private void Awake()
        {
            // Hands this MonoBehaviour's coroutine methods to UpdateFrame, so non-component code
            // can start coroutines through it.
            API.UpdateFrame.StartCoroutine = StartCoroutine;
            API.UpdateFrame.StopCoroutine = StopCoroutine;
            API.ButtonCool.Clear();
            API.Setting.Init();
            //初始化
            GameDontDestroys.Instance.DontDestroyOnLoad(this.gameObject);
        }

        private void Update()
        {
            if (GameTime != null)
            {
                GameTime.Update();
            }

            if (UpdateFrame != null)
            {
                UpdateFrame.Update();
            }

            if (NextFrame != null)
            {
                NextFrame.Update();
            }

            if (Serial != null)
            {
                Serial.Update();
            }

            if (Scene != null)
            {
                Scene.Update();
            }

            if (ButtonCool != null)
            {
                ButtonCool.Update();
            }

            // Escape first asks the UI service to go back; only when nothing is closed does it
            // fall through to Exit.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (!UIService.Back())
                {
                    Exit();
                }
            }
        }

        private void LateUpdate()
        {
            if (LateUpdateFrame != null)
            {
                LateUpdateFrame.Update();
            }
        }

        private void FixedUpdate()
        {
            if (FixedUpdateFrame != null)
            {
                FixedUpdateFrame.Update();
            }
        }

        /// <summary>
        /// With LaunchInfo.bANYSDK set, exit goes to the channel SDK. On Windows or in the editor,
        /// a panel is shown. On other platforms, a confirm box asks first.
        /// </summary>
        void Exit()
        {
            if (LaunchInfo.bANYSDK)
            {
                Helper.Sdk.InitSdk.ChannelExitGame();
            }
            else if (LaunchInfo.bWin || LaunchInfo.bEditor)
            {
                var oldTime = PlayerPrefs.GetFloat("SaveOldTime");
                // Total play time in seconds is the stored total plus this session's game time.
                var curTime = oldTime + GameTime.Time;

                // 如果是qq平台 并且 在线时间大于15分钟
                if (LaunchInfo.bQQ)
                {
                    // When LaunchInfo.bQQ is set, nothing happens until the total passes 900
                    // seconds. For example, 600 stored plus 400 this session is 1000, which shows
                    // a panel, while 300 plus 200 shows nothing.
                    if (curTime > 60 * 15)
                    {
                        // Login and character-creation scenes get the message panel; every other
                        // scene gets the exit panel.
                        if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                        {
                            UIService.Open<QQMessagePanelService>();
                        }
                        else
                        {
                            UIService.Open<QQExitPanelService>();
                        }
                    }
                }
                else
                {
                    if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                    {
                        UIService.Open<QQMessagePanelService>();
                    }
                    else
                    {
                        UIService.Open<QQExitPanelService>();
                    }
                }

                // Windows and the editor always stop here, so they never reach the confirm box.
                return;
            }
            else
            {
                GameExit();
            }
        }

        void GameExit()
        {
            string content = Text.GetUIString("UINetTip007");
            // Only OnQuitSure is passed as a callback, so choosing cancel does nothing.
            CommonUI.ShowMsgBox(content, MessageBoxType.OK_CANCEL, OnQuitSure, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
        }

        private void OnQuitSure(VarStore value)
        {
            if (LaunchInfo.bQQ)
            {
                //qq平台退出游戏
                if (Helper.mQQMsgHelper != null)
                {
                    Helper.mQQMsgHelper.GameExit();
                }
            }
            else
            {
                // ForceQuit must be set before Application.Quit, because OnApplicationQuit reads
                // it to decide whether to cancel.
                ForceQuit = true;
                Application.Quit();
            }

        }

        /// <summary>
        /// 游戏完全退出
        /// </summary>
        void OnApplicationQuit()
        {
            // On UWP and Windows, quitting outside the login scene is cancelled and an exit panel
            // is shown, unless ForceQuit is set or, on QQ, total play time is 15 minutes or less.
            if (LaunchInfo.bUWP)
            {
                if (!ForceQuit)
                {
                    if (Scene.CurSceneType != SceneManager.SceneType.LoginScene)
                    {
                        var oldTime = PlayerPrefs.GetFloat("SaveOldTime");
                        var curTime = oldTime + GameTime.Time;

                        // The quit is cancelled unless LaunchInfo.bQQ is set and total play time
                        // is 900 seconds or less.
                        if (!LaunchInfo.bQQ || curTime > 60 * 15)
                            Application.CancelQuit();

                        // 如果是qq平台 并且 在线时间大于15分钟
                        if (LaunchInfo.bQQ)
                        {
                            if (curTime > 60 * 15)
                            {
                                // This code only runs outside the login scene, so here only the
                                // creation scene leads to the message panel.
                                if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                                {
                                    UIService.Open<QQMessagePanelService>();
                                }
                                else
                                {
                                    UIService.Open<QQExitPanelService>();
                                }
                            }
                        }
                        else
                        {
                            if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                            {
                                UIService.Open<QQMessagePanelService>();
                            }
                            else
                            {
                                UIService.Open<QQExitPanelService>();
                            }
                        }

                        // A cancelled quit returns before the play time is saved. The case where
                        // LaunchInfo.bQQ is set with 900 seconds or less falls through and saves
                        // as a real quit.
                        if (!LaunchInfo.bQQ || curTime > 60 * 15)
                            return;
                    }
                }
            }
            else if (LaunchInfo.bWin)
            {
                if (!ForceQuit)
                {
                    if (Scene.CurSceneType != SceneManager.SceneType.LoginScene)
                    {
                        var oldTime = PlayerPrefs.GetFloat("SaveOldTime");
                        var curTime = oldTime + GameTime.Time;

                        if (!LaunchInfo.bQQ || curTime > 60 * 15)
                            Application.CancelQuit();

                        // 如果是qq平台 并且 在线时间大于15分钟
                        if (LaunchInfo.bQQ)
                        {
                            if (curTime > 60 * 15)
                            {
                                if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                                {
                                    UIService.Open<QQMessagePanelService>();
                                }
                                else
                                {
                                    UIService.Open<QQExitPanelService>();
                                }
                            }
                        }
                        else
                        {
                            if (Scene.CurSceneType == SceneManager.SceneType.LoginScene || Scene.CurSceneType == SceneManager.SceneType.CreatScene)
                            {
                                UIService.Open<QQMessagePanelService>();
                            }
                            else
                            {
                                UIService.Open<QQExitPanelService>();
                            }
                        }

                        if (!LaunchInfo.bQQ || curTime > 60 * 15)
                            return;
                    }
                }
            }

            // Adds this session to the stored total; for example, 1200 stored plus 300 this
            // session stores 1500.
            var oldTimeNew = PlayerPrefs.GetFloat("SaveOldTime");
            var curTimeNew = oldTimeNew + GameTime.Time;
            PlayerPrefs.SetFloat("SaveOldTime", curTimeNew);
            PlayerPrefs.Save();
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.quit_game);
        }

        /// <summary>
        /// The last paused value received, so the data collection and the event below only fire
        /// when the value actually changes.
        /// </summary>
        private bool applicationState = false;
        //如果你有一个最小化的应用程序,那么当ios得到切换回来,不调用这个方法，
        //你必须使用applicationdidbecomeactive: 方法来监听。
        private void OnApplicationPause(bool paused)
        {
            LogHelper.LogWarning("Game::OnApplicationPause paused:", paused);

            // A repeated call with the same value skips data collection and the event but still
            // does the resume work below.
            if (applicationState != paused)
            {
                if (paused)
                {
                    Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_forward);
                    Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.enter_back);
                }
                else
                {
                    Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_back);
                    Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.enter_forward);
                }

                // Listeners of ApplicationPause_Change receive one bool: true when pausing, false
                // when resuming.
                VarStore lDatasContainer = VarStore.CreateVarStore();
                lDatasContainer.AddBool(paused);
                API.Event.Send(EventDefine.ApplicationPause_Change, lDatasContainer);
            }

            if (!paused)
            {
                // The game connection is told about the pause only once role data has been
                // initialised.
                if (API.Role.Inited)
                {
                    API.Connect.ConnectGame.ApplicationPaused();
                }

                API.GameTime.Reset();

                Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.login);
                Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.register);

                // The version check runs only on iPhone, and its result is only logged.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Helper.Sdk.Aided.CheckNewVersionUpdate(Config.ClientInstallUrl, OnCheckVersionUpdate);
                }
            }

            applicationState = paused;
        }

        private void OnCheckVersionUpdate(string message)
        {
            LogHelper.LogWarning("StartGuide::OnCheckVersionUpdate:", message);
        }

        #endregion
    }
}
