/*
 * Switches between the game's top-level scenes in response to Scene_Switch events. Init starts the
 * API services and subscribes the handler, and Destory tears them down and unsubscribes. A switch
 * event carries the target scene type as its first int. If that type differs from the current one,
 * the manager runs the old scene's leave step, records the new type and opens the new scene's
 * service with the event's data. GoBackLogin and the SDK logout callback both send a switch to the
 * login scene, and entering login from any earlier scene first resets all game state.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Manager
{
    public class SceneManager
    {
        public SceneManager()
        {
        }

        public enum SceneType
        {
            None = 0,
            LoginScene = 1,
            MainScene = 2,
            FightScene = 3,
            CreatScene = 4,
            MainCityScene = 5,
        }

        public enum CreateSceneType
        {
            None = -1,
            NoCreateRole = 0,
            //未处联盟状态
            JoinCountry = 1,
            JoinCountry2 = 2,
            AlreadyCreateRole = 3,
            CityMove = 4,
            Reborn = 5
        }

        /// <summary>
        /// The world map manager once its tile map has loaded, else null.
        /// </summary>
        public Civilization.GameLogic.Scene.World.WorldMapManager WorldMapMgr
        {
            // Returns null until the world map manager reports Inited, so callers must check for
            // null before using it.
            get { return Civilization.GameLogic.Scene.World.WorldMapManager.Instance.Inited ? Civilization.GameLogic.Scene.World.WorldMapManager.Instance : null; }
        }

        //当前Scene状态
        public SceneType CurSceneType { get; private set; }

        //上一个Scene状态
        public SceneType PrevSceneType { get; private set; }

        //初始化
        public void Init()
        {
            // The services are initialised before the switch handler is registered, so no switch
            // event can reach OnSwitchScene before they exist.
            API.Connect.Init();
            API.Recived.Init();
            API.UIService.Init();
            API.DataService.Init();
            API.SceneService.Init();
            API.Event.Add(EventDefine.Scene_Switch, this.OnSwitchScene);
        }

        //对象销毁
        public void Destory()
        {
            // After this, the next switch to any real scene counts as a change. PrevSceneType will
            // then be None, so a login switch takes the first-login path without ResetGame. The
            // handler is removed below, so Init must run again before switches are handled.
            CurSceneType = SceneType.None;
            API.Connect.Clear();
            API.Recived.Clear();
            API.UIService.StopAllService();
            API.UIService.DestroyAllService();
            API.SceneService.StopAllService();
            API.SceneService.DestroyAllService();
            API.DataService.StopAllService();
            API.DataService.DestroyAllService();
            //清除图片缓存
            UnityEngine.UI.Extends.AtlasManager.Instance.ClearAtlasDic();
            API.Event.Remove(EventDefine.Scene_Switch, this.OnSwitchScene);
            Helper.Asset.UnloadUnusedAssets();
        }

        //SceneType
        private void OnSwitchScene(Civilization.GameLogic.Event.ObjectEvent oEvent)  
        {
            // A null store is ignored, and the first int in the store is cast to SceneType without
            // a range check.
            VarStore store = oEvent.data;
            if (store != null)
            {
                SceneType type = (SceneType)store.GetInt(0);
                LogHelper.LogWarning("SceneManager::OnSwitchScene The current scene = ", type);
                this.OnSureSwitchScene(type, store);
            }
        }

        private void OnSureSwitchScene(SceneType sceneType, VarStore store)
        {
            // Sending the scene that is already current only logs a warning, so the scene service
            // is not reopened.
            bool noSwitch = sceneType == CurSceneType;
            if (noSwitch == false)
            {
                // PrevSceneType must be set before OnEnterScene runs because it chooses the login
                // path from it. For example, going from MainScene to LoginScene sets Prev to
                // MainScene, closes the world service, sets Cur to LoginScene, and then
                // BackLoginScene resets the game.
                PrevSceneType = CurSceneType;
                this.OnLeaveScene(PrevSceneType);
                CurSceneType = sceneType;
                this.OnEnterScene(CurSceneType, store);
                //通知SDK目前的场景id
                Helper.Sdk.Track.MobileTrackCrashSetSceneId(CurSceneType.ToString());
                LogHelper.LogWarning("SceneManager::OnSwitchScene The prev scene = ", PrevSceneType);
            }
            else
            {
                LogHelper.LogWarning("SceneManager::OnSwitchScene The current scene is already type = ", sceneType);
            }
        }

        //类似于Scene运行脚本的OnLeave函数
        private void OnLeaveScene(SceneType type)
        {
            // None and values with no matching member fall to default, so nothing is closed.
            switch (type)
            {
                case SceneType.CreatScene:
                    this.LeaveCreateScene();
                    break;
                case SceneType.LoginScene:
                    this.LeaveLoginScene();
                    break;
                case SceneType.MainScene:
                    this.LeaveMainScene();
                    break;
                case SceneType.FightScene:
                    this.LeaveFightScene();
                    break;

                case SceneType.MainCityScene:
                    this.LeaveMainCityScene();
                    break;
                default:
                    break;
            }
        }

        private void LeaveCreateScene()
        {
            API.SceneService.Close<CreatePowerSceneService>();
            this.LeaveScene();
        }

        private void LeaveFightScene()
        {
            API.SceneService.Close<FightSceneService>();
            this.LeaveScene();
        }

        private void LeaveMainScene()
        {          
            API.SceneService.Close<WorldSceneService>();
            this.LeaveScene();
        }

        private void LeaveMainCityScene()
        {
            API.SceneService.Close<MainCitySceneService>();
            this.LeaveScene();
        }

        private void LeaveLoginScene()
        {
            // Opens the login-time data services as the player leaves login. ResetGame closes them
            // again through LoginClose on the way back to login.
            API.DataService.LoginOpen();
            API.SceneService.Close<LoginSceneService>();
            LeaveScene();
        }

        //进入Scene
        private void OnEnterScene(SceneType type, VarStore store)
        {
            switch (type)
            {
                case SceneType.LoginScene:
                    // Prev is None only on the first switch after construction or after Destory.
                    if (PrevSceneType != SceneType.None) //后面只能是退出游戏到登录才用到
                    {
                        BackLoginScene(store);
                    }
                    else
                    {
                        EnterLoginScene(store);
                    }
                    // For login the loading call comes after the login service is opened, while
                    // for the create scene it comes before.
                    API.CommonUI.OnSceneLoading();
                    break;

                case SceneType.MainScene:
                    EnterMainScene(store);
                    break;

                case SceneType.FightScene:
                    EnterFightScene(store);
                    break;

                case SceneType.CreatScene:
                    API.CommonUI.OnSceneLoading();
                    EnterCreatPowerScene(store);
                    break;

                case SceneType.MainCityScene:
                    EnterMainCityScene(store);
                    break;
            }
        }

        //update函数
        public void Update()
        {
        }
       
        private void EnterFightScene(VarStore store)
        {
            API.SceneService.Open<FightSceneService>(store);
        }
       
        private void EnterMainCityScene(VarStore varstore)
        {
            // The city pool is reloaded before the main city scene service opens with the event
            // data.
            API.GlobalPool.ReloadEntryCity();
            API.SceneService.Open<MainCitySceneService>(varstore);
        }
        
        private void EnterMainScene(VarStore store)
        {
            API.SceneService.Open<WorldSceneService>(store);
        }
       
        private void EnterLoginScene(VarStore store)
        {
            // The event store is not passed on, so the login scene service always opens with null
            // data.
            API.SceneService.Open<LoginSceneService>(null);
        }

        private void BackLoginScene(VarStore store)
        {
            ResetGame();
            API.SceneService.Open<LoginSceneService>(null);
        }

        /// <summary>
        /// Clears the map tools, network, API services, role and other game data, and runs only
        /// when returning to login from another scene.
        /// </summary>
        private void ResetGame()
        {
            //把所有相关静态数据和管理器都清除了
            API.MapTools.ClearProvinceFogColor();
            API.MapTools.Destroy();
            API.DataService.LoginClose();
            Helper.Net.Reset();
            API.Connect.Reset();
            API.Recived.Reset();
            API.UIService.StopAllService();
            API.UIService.DestroyAllService();
            API.SceneService.StopAllService();
            API.SceneService.DestroyAllService();
            API.DataService.CloseEntryService();
            API.DataService.ResetAllService();
            API.Role.Destroy();
            API.Buff.Reset();
            API.Chat.Rest();
            API.GameFunc.Reset();
            API.Serial.Destroy();

            //清除图片缓存
            UnityEngine.UI.Extends.AtlasManager.Instance.ResetAtlasDic();

            LocalPathDefine.Reset();
        }

        private void EnterCreatPowerScene(VarStore store)
        {
            API.SceneService.Open<CreatePowerSceneService>(store);
        }

        //离开Scene，通用操作，强制清理当前场景的图集和图片及所有UI
        public void LeaveScene()
        {
            // 关闭此场景相关UI
            API.UIService.StopAllService();
            API.UIService.DestroyAllService();

            //清除图片缓存
            UnityEngine.UI.Extends.AtlasManager.Instance.ClearImageAtlas();

            API.GlobalPool.DestroyImgs();

            Helper.Asset.UnloadUnusedAssets();

            Helper.GUI.ResetDeep();
        }

        //退出游戏 - 到登陆
        public void GoBackLogin()
        {
            // On mobile this asks the channel SDK to log out, but it sends the login switch right
            // away without waiting. If that switch has already been handled when AnySdkLogOut
            // sends its own switch, the second one is a no-op.
            if (LaunchInfo.bIPhone || LaunchInfo.bAndroid)
            {
                Helper.Sdk.Login.ChannelDoLogout(0, AnySdkLogOut);
            }

            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)SceneManager.SceneType.LoginScene);
            API.Event.Send(EventDefine.Scene_Switch, store);
        }

        public void AnySdkLogOut(string result, string msg)
        {
            // A null or empty result is treated as a failed logout, so only the message is logged
            // and no switch is sent.
            if (string.IsNullOrEmpty(result))
            {
                LogHelper.LogWarning("SceneManager::AnySdkLogOut msg = ", msg);
                return;
            }
            else
            {
                LogHelper.LogWarning("SceneManager::AnySdkLogOut result = " + result);
            }

            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)SceneManager.SceneType.LoginScene);
            API.Event.Send(EventDefine.Scene_Switch, store);
        }
    }
}
