/*
 * Runs the main city scene. Start, or a Scene_Switch_C2C event, reads a city UID, a
 * main-or-secondary flag and a start camera position, binds MainCityDataService to that city, and
 * then waits for its callback. On a first entry the callback loads the Unity scene named MainCity
 * through a LoaderQueue. When that load finishes, LoadScene builds the background sprites from the
 * XML config of the current inner-city style, the camera bounds and fog, the panels, buildings,
 * pathing, challenge NPCs and effects. A city-to-city reload instead closes the panels and unloads
 * content, then calls LoadScene from a later callback, and Destroy undoes what Create registered.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using Civilization.Logic.InnerCity.AI;
using UnityEngine;
using Helper = Civilization.Core.Helpers.Helper;


namespace Civilization.GameLogic.Service
{
    public class MainCitySceneService : BaseService
    {
        /// <summary>
        /// Set from slot 1 of the start or reload data and cleared to empty in Create and Stop; an
        /// empty value stops Start and ReLoadCity before the data service is asked.
        /// </summary>
        public string CityUID { get; private set; }
        //城市UID
        public bool bMainCity { get; private set; } //主城还是副城

        /// <summary>
        /// Backing field for mBackGroundRoot; Destroy sets it to null so the next access builds a
        /// new root.
        /// </summary>
        private GameObject _background;
        /// <summary>
        /// Lazily creates the parent of the background sprites at the origin with identity rotation
        /// and unit scale on the MainCity layer, so children attached with SetParent(..., false)
        /// keep their positions as world positions. Unity's null check is also true for a destroyed
        /// object, so a destroyed root is rebuilt on the next access.
        /// </summary>
        private GameObject mBackGroundRoot
        {
            get
            {
                if (_background == null)
                {
                    _background = new GameObject("BackGroundRoot");
                    _background.transform.position = Vector3.zero;
                    _background.transform.rotation = Quaternion.identity;
                    _background.transform.localScale = Vector3.one;
                    _background.layer = LayerMask.NameToLayer("MainCity");
                }
                return _background;
            }
        }

        private Material _mapmaterial;
        private string materialPath = "TileMap/TileMapBitmap/Materials/MainCityLakeMat";

        /// <summary>
        /// Loads the lake material once and caches it; while the load returns null, each access
        /// tries again. Every tiled background sprite shares this one material.
        /// </summary>
        private Material MapMaterial
        {
            get
            {
                if (_mapmaterial == null)
                {
                    _mapmaterial = Helper.Asset.LoadAsset<Material>(materialPath);
                }
                return _mapmaterial;
            }
        }

        /// <summary>
        /// Created for each first entry in OnCityObjectCreatCommplete; OnEffectPlayCompleteReverse
        /// starts it again and Destroy destroys it.
        /// </summary>
        private LoaderQueue mLoaderQueue;
        private SceneLoader mSceneLoader;
        /// <summary>
        /// Holds the Start arguments from index 6 on, which are handed to mLoadSceneCompleteAction
        /// when the scene finishes loading.
        /// </summary>
        private VarStore mLoadSceneCompleteActionVar;
        private OnNextEnterFrameDelegate mLoadSceneCompleteAction;
        private Vector3 vStartCameraPos;
        private CrossSceneCustomData customData;
        /// <summary>
        /// World-space rectangle centred on the start camera position, sized as the screen in
        /// pixels divided by 100; it goes to the building and pathing helpers and to the camera
        /// bounds.
        /// </summary>
        private Rect mCameraRect;

        private const float StandardScreenRate = 16.0f / 9.0f;
        private const float IpadScreenRate = 4 / 3f;


        private const float ScreenRate_16_10 = 16f / 10f;
        private const float ScreenRate_18_9 = 2f;
        private const float ScreenRate_195_9 = 195f / 90f;

        /// <summary>
        /// Counts failed SetCityUID calls in Start; it is reset to 0 at each Start and in Stop.
        /// </summary>
        private int CurQueryCount;
        /// <summary>
        /// 最大重试次数
        /// </summary>
        private int MaxQueryCount = 3;

        /// <summary>
        /// Background objects taken from the city pool, keyed by their config path, so each path is
        /// placed once per load and returned to the pool in UnLoadScene.
        /// </summary>
        private DictionaryEx<string, GameObject> MainCitySceneConfigDic;

        /// <summary>
        /// Config chosen in LoadSceneConfig; InitBounds and FreshBounds do nothing while it is
        /// null, and Destroy clears it.
        /// </summary>
        private MainCitySceneConfigInfo mCitySceneConfig;

        private int StandardScreen
        {
            get
            {
                var rate = Screen.width * 1f / Screen.height;

                int index = 0;
                float min = float.MaxValue;
                float a = 0f;

                for (int i = 0; i < Resolutions.Length; i++)
                {
                    a = Mathf.Abs(rate - Resolutions[i]);
                    if (a < min)
                    {
                        min = a;
                        index = i;
                    }
                }

                return index;
            }
        }

        /// <summary>
        /// Aspect ratios given as width over height. Index 0, 16:9, is the ratio that InitBounds
        /// and FreshBounds pass to the camera controller.
        /// </summary>
        private float[] Resolutions = new float[]
        {
            StandardScreenRate, //16 / 9
            IpadScreenRate, //4:3
            ScreenRate_16_10,
            ScreenRate_18_9,
            ScreenRate_195_9
        };


        /// <summary>
        /// Null unless MainCityDataService is in the running state, so Start, ReLoadCity and Reset
        /// skip the city binding when it is not running.
        /// </summary>
        private MainCityDataService DataService
        {
            get
            {
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    return API.DataService.Get<MainCityDataService>();
                }

                return null;
            }
        }
        
        /// <summary>
        /// These helpers are reused across loads: LoadScene and OnEffectPlayCompleteReverse
        /// initialise them, and UnLoadScene calls Destroy on them without replacing the instances.
        /// </summary>
        public ScenePathingHelper SceneHelper = new ScenePathingHelper();
        public BuildingHelper buildingHelper = new BuildingHelper();
        public NpcAIHelper npcAIHelper = new NpcAIHelper();

        public InnerCitySceneEffectHelper effectHelper = new InnerCitySceneEffectHelper();

        /// <summary>
        /// Opens the two data services this scene uses and registers three listeners: the
        /// city-to-city switch event, the custom CM_MOVESERVICE network message and the role
        /// property InnerCityStyle. Destroy removes the same three and closes the services.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                LogHelper.Log(" 流程日志： MainCitySceneService: OnCreate");
                CityUID = string.Empty;
                
                API.DataService.Open<MainCityDataService>();

                API.DataService.Open<TechnologyDataService>();

                MainCitySceneConfigDic = AllocHelper.CreateDictionaryEx<string, GameObject>();

                // A Scene_Switch_C2C event reloads another city while this service stays alive;
                // see ReLoadCity.
                API.Event.Add(EventDefine.Scene_Switch_C2C, ReLoadCity);
                
                API.Recived.RegistCustomCallback((int) CUSTOM_MESSAGE.CM_MOVESERVICE, OnReciveBuildConstructMsg);
                //内城风格
                API.Role.BindProp("InnerCityStyle",InnerCityStyle);
            }
            return true;
        }

        /// <summary>
        /// Reading starts at position 2 after the null or empty check. For MSC_TRAIN_START the next
        /// two ints, a building id and a level, are copied into a new VarStore and sent as the
        /// CreatBuild event; other commands send nothing.
        /// </summary>
        private void OnReciveBuildConstructMsg(VarStore varstore)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("OnReciveBuildConstructMsg 1"));
            if (varstore == null || varstore.GetCount() == 0)
            {
                return;
            }

            varstore.Position = 2;

            int commandType = varstore.GetInt();

            // The command is read as an int and compared with the enum value cast to byte.
            if (commandType == (byte)MoveServiceCommand.MSC_TRAIN_START)
            {
                LogHelper.Log(API.StringHelper.StringBuilder("OnReciveBuildConstructMsg 2"));
                int tBuildId = varstore.GetInt();
                int tLv = varstore.GetInt();

                var vStore = VarStore.CreateVarStore();
                vStore.AddInt(tBuildId);
                vStore.AddInt(tLv);
                LogHelper.Log(API.StringHelper.StringBuilder("OnReciveBuildConstructMsg 3"));
                API.Event.Send(EventDefine.CreatBuild, vStore);
            }
            else if (commandType == (byte)MoveServiceCommand.MSC_TRAIN_END)
            {
            }

        }
        /// <summary>
        /// Called through the role property binding: it leaves for the world scene at the main city
        /// position and registers OnNextEnter to come back to the main city.
        /// </summary>
        private void InnerCityStyle()
        {
            API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            API.NextFrame.Add(10,OnNextEnter);
        }

        /// <summary>
        /// Removes itself first so it runs only once, then re-enters the city scene with the role's
        /// main city UID and a zero vector.
        /// </summary>
        private void OnNextEnter(VarStore varStore)
        {
            API.NextFrame.Remove(OnNextEnter);
            API.CommonUI.GotoCityScene(API.Role.MainCityUID,true,Vector3.zero);
        }
        /// <summary>
        /// Handles a switch between cities without leaving this scene. The event data uses slots 1
        /// to 3 as Start does: city UID, main-city flag and camera start position, and any custom
        /// data is dropped. With a data service running, SetCityUID is called, and
        /// ReLoadMainCityData does the rebuild once the city data is ready.
        /// </summary>
        private void ReLoadCity(ObjectEvent oEvent)
        {
            // This runs before the data checks, so it happens even when the event carries no data.
            API.GlobalPool.ReloadEntryCity();
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            CityUID = oEvent.data.GetString(1);
            bMainCity = oEvent.data.GetBool(2);
            vStartCameraPos = oEvent.data.GetVector3(3);
            customData = null;
            // Example: at 1920x1080 with a start position of (10, 5), the rectangle starts at
            // (0.4, -0.4) and is 19.2 by 10.8 units.
            mCameraRect = new Rect(new Vector2(vStartCameraPos.x - Screen.width / 200f,
                vStartCameraPos.y - Screen.height / 200f),
                new Vector2(Screen.width / 100f, Screen.height / 100f));

            // The fields are already overwritten at this point, so an empty UID leaves the service
            // holding an empty CityUID.
            if (string.IsNullOrEmpty(CityUID))
            {
                LogHelper.LogError("CityUID is null ");
                return;
            }
            if (DataService != null)
            {
                if (!DataService.SetCityUID(CityUID, ReLoadMainCityData))
                {
                    LogHelper.LogError("MainCityDataService SetCityUID  is Faild ");
                    return;
                }
            }
        }

        /// <summary>
        /// The success flag is not read; only the virtual city object decides what happens. Without
        /// that object the current scene is kept as it is. Otherwise panels are closed and scene
        /// content is unloaded now, and LoadScene runs from a scheduled NextLoad callback, so the
        /// rebuild does not run in the same call as the unload. The Unity scene itself is not
        /// reloaded on this path.
        /// </summary>
        private void ReLoadMainCityData(bool obj)
        {
            if (DataService.GetVirtualCityObject()==null)
            {
                LogHelper.LogWarning("MainCitySceneService: VirtualCityObject Not Found ");
                return;
            }
            
            ClosePanles();
            UnLoadScene();
            API.NextFrame.Add(1,NextLoad);
        }

        /// <summary>
        /// Removes its own registration so that LoadScene runs once per scheduling.
        /// </summary>
        private void NextLoad(VarStore varStore)
        {
            API.NextFrame.Remove(NextLoad);
            LoadScene();
        }

        /// <summary>
        /// Expected data: index 1 is the city UID, 2 the main-city flag and 3 the camera start
        /// position. Index 4 can hold CrossSceneCustomData, index 5 a completion delegate, and any
        /// entries from 6 on are that delegate's arguments. Every exit sends a Scene_Switch_Result
        /// event; a missing or empty store, or an empty UID, reports failure and returns false.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            bool result = true;
            if (base.Start(varStore))
            {
                if (varStore == null || varStore.GetCount() == 0)
                {
                    LogHelper.LogError("MainCitySceneService Start Faill !");
                    result = false;
                    SendChangeSceneResult(result);
                    return false;
                }
                CityUID = varStore.GetString(1);
                bMainCity = varStore.GetBool(2);
                vStartCameraPos = varStore.GetVector3(3);
                // Example: a store of 8 entries fills customData from index 4 and the delegate
                // from index 5, and copies entries from index 6 up to the count into
                // mLoadSceneCompleteActionVar.
                if (varStore.GetCount() > 4)
                {
                    customData = varStore.GetObject(4) as CrossSceneCustomData;
                }
                if (varStore.GetCount() > 5)
                {
                    mLoadSceneCompleteAction = varStore.GetDelegate(5) as OnNextEnterFrameDelegate;
                    mLoadSceneCompleteActionVar = VarStore.CreateVarStore();

                    mLoadSceneCompleteActionVar.Append(varStore, 6, varStore.GetCount());
                }

                mCameraRect = new Rect(new Vector2(vStartCameraPos.x - Screen.width / 200f,
                vStartCameraPos.y - Screen.height / 200f),
                new Vector2(Screen.width / 100f, Screen.height / 100f));

                if (string.IsNullOrEmpty(CityUID))
                {
                    LogHelper.LogError("CityUID is null ");
                    result = false;
                    SendChangeSceneResult(result);
                    return false;
                }

                // Calls SetCityUID up to MaxQueryCount times while it returns false. After the
                // third failure, EnterWoldScene is scheduled so the player falls back to the world
                // scene. A true return ends the loop at once, and loading continues in
                // OnCityObjectCreatCommplete.
                CurQueryCount = 0;
                if (DataService != null)
                {
                    while (CurQueryCount < MaxQueryCount)
                    {
                        if (!DataService.SetCityUID(CityUID, OnCityObjectCreatCommplete))
                        {
                            CurQueryCount++;
                            LogHelper.LogError("MainCityDataService SetCityUID  is Faild ", CurQueryCount);
                            if (CurQueryCount >= MaxQueryCount)
                            {
                                API.NextFrame.Add(1, EnterWoldScene);
                                result = false;
                                break;
                            }
                        }
                        else
                        {
                            result = false;
                            break;
                        }

                    }
                }


                SendChangeSceneResult(result);
                return true;
            }
            result = false;
            SendChangeSceneResult(result);
            return false;
        }

        /// <summary>
        /// The payload is the MainCityScene type as an int, followed by the success flag.
        /// </summary>
        private void SendChangeSceneResult(bool bEnterSceneSuccess)
        {
            VarStore resultStore = VarStore.CreateVarStore();
            resultStore.AddInt((int)SceneManager.SceneType.MainCityScene);
            resultStore.AddBool(bEnterSceneSuccess);
            API.Event.Send(EventDefine.Scene_Switch_Result, resultStore);
        }

        /// <summary>
        /// Removes itself so it fires once, then sends the player to the world scene at the role's
        /// main city position.
        /// </summary>
        private void EnterWoldScene(VarStore varStore)
        {
            API.NextFrame.Remove(EnterWoldScene);
            API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
        }

        /// <summary>
        /// Callback from SetCityUID on a first entry. A false flag or a missing virtual city object
        /// sends the player back to the world scene. Otherwise the Unity scene named MainCity is
        /// loaded through a new SceneLoader in a new LoaderQueue, and OnLoadMainCitySceneComplete
        /// continues when the queue reports PROGRESSEVENT_COMPLETE.
        /// </summary>
        private void OnCityObjectCreatCommplete(bool obj)
        {
            LogHelper.LogWarning("MainCitySceneService: OnCityObjectCreatCommplete Result= ", obj);
            if (DataService.GetVirtualCityObject()==null || !obj)
            {
                LogHelper.LogWarning("MainCitySceneService: VirtualCityObject Not Found ");
                API.NextFrame.Add(1, EnterWoldScene);
                return;
            }

            mSceneLoader = new SceneLoader();
            mSceneLoader.Load("MainCity");
            mLoaderQueue = new LoaderQueue();
            mLoaderQueue.Add(mSceneLoader);
            mLoaderQueue.Start();

            mLoaderQueue.AddEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoadMainCitySceneComplete);
        }

        /// <summary>
        /// The XML path is ResourceDefine.XMLPath, then the name of the role's InnerCityStyle as a
        /// BuildStyle, then "/MainCitySceneConfig", so each style has its own config; the main-city
        /// flag then picks the entry. Each path in the config's array is popped from the city pool
        /// at most once per load, because a path already in MainCitySceneConfigDic is skipped.
        /// </summary>
        private void LoadSceneConfig()
        {
            if (MainCitySceneConfigDic != null)
            {
                string xmlPath = API.StringHelper.StringBuilder(ResourceDefine.XMLPath,
                    ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "MainCitySceneConfig");
                MainCitySceneConfigSerializer _serializer =
                    API.Serial.GetSerializer<MainCitySceneConfigSerializer>(xmlPath);
                if (_serializer != null)
                {
                    var cityConfig = _serializer.GetMainCitySceneConfigInfo(bMainCity);
                    if (cityConfig != null)
                    {
                        // Stored for InitBounds and FreshBounds, which read the first element of
                        // each bound array.
                        mCitySceneConfig = cityConfig;
                        CityconfigInfo tInfo = null;
                        if (cityConfig.Arrays!=null&&cityConfig.Arrays.Length>0)
                        {
                            for (int i = 0; i < cityConfig.Arrays.Length; i++)
                            {
                                tInfo = cityConfig.Arrays[i];
                                if (tInfo!=null)
                                {
                                    if (!MainCitySceneConfigDic.ContainsKey(tInfo.Path))
                                    {
                                        GameObject ob =  API.CityPool.PopItem(tInfo.Path);
                                        MainCitySceneConfigDic.Add(tInfo.Path,ob);

                                        CreatSprite(tInfo.Path, ob, tInfo.Position);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the transform and places the object at Pos. An object with a SpriteRenderer joins
        /// the background root on the MainCity layer, on the lowest sorting layer, with the shared
        /// lake material and tiled drawing. An object without one is pushed back to the city pool
        /// under ItemName.
        /// </summary>
        private void CreatSprite(string ItemName, GameObject go, Vector3 Pos)
        {
            if (go!=null)
            {
                go.transform.position = Pos;
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                var render = go.GetComponent<SpriteRenderer>();
                if (render!=null)
                {
                    go.layer = LayerMask.NameToLayer("MainCity");
                    // With worldPositionStays false, the position set above becomes the local
                    // position; the root sits at the origin with identity rotation and unit scale,
                    // so the world position stays the same.
                    go.transform.SetParent(mBackGroundRoot.transform, false);
                    render.sortingLayerName = GameLayerSortDefine.Layer_Lowest;
                    render.sharedMaterial = MapMaterial;
                    render.drawMode = SpriteDrawMode.Tiled;
                }
                else
                {
                    API.CityPool.PushItem(ItemName,go);
                }
            }
        }
        /// <summary>
        /// Returns early if the current scene is no longer the main city scene, which leaves the
        /// listener attached. Otherwise the listener is removed so it fires once, and the scene is
        /// built. MainCitySceneServiceLoadCompleteEvent is then sent with the scene type, and any
        /// completion delegate from Start is queued with its stored arguments.
        /// </summary>
        private void OnLoadMainCitySceneComplete(BubbleEventBase bEvent)
        {
            if (API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene)
            {
                return;
            }
            LogHelper.Log(" 流程日志： MainCitySceneService: OnLoadMainCitySceneComplete Load Complete ");
            mLoaderQueue.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoadMainCitySceneComplete);

            LoadScene();

            VarStore sceneTypeStore = VarStore.CreateVarStore();
            sceneTypeStore.AddInt((int) API.Scene.CurSceneType);
            API.Event.Send(EventDefine.MainCitySceneServiceLoadCompleteEvent, sceneTypeStore);

            if (mLoadSceneCompleteAction != null)
            {
                API.NextFrame.Add(0, mLoadSceneCompleteAction, mLoadSceneCompleteActionVar);
            }
        }
        /// <summary>
        /// Order matters here. LoadSceneConfig sets mCitySceneConfig, which InitBounds needs, and
        /// the camera must exist before InitBounds reads it. SceneHelper.Init must run before
        /// CreatChallengeNpc, which places NPCs through SceneHelper. OnEffectPlayCompleteReverse,
        /// called directly with null, finishes the build.
        /// </summary>
        private void LoadScene()
        {
            LoadSceneConfig();

            // The city scene's camera, found by its tag (API.Camera.MainCityCamera), before the HUD that
            // hangs its effects on it.
            if (API.Camera.MainCityCamera == null)
            {
                GameObject camera = new GameObject("MainCityCamera");
                camera.tag = "MainCityCamera";
                camera.AddComponent<Camera>().orthographic = true;
            }

            API.CommonUI.PlayReverse();

            //打开界面
            VarStore tVal = VarStore.CreateVarStore();
            tVal.AddBool(true);
            API.UIService.OpenGround<MainPanelService>(tVal);
            API.UIService.OpenGround<HeadInfoPanelService>();
            API.UIService.OpenGround<MainCityPanelService>();

            InitBounds();
            
            buildingHelper.Init();
            // Buildings and pathing receive the camera rectangle computed from the start position.
            buildingHelper.CreatBuilding(bMainCity, mCameraRect);
            SceneHelper.Init(CityUID, bMainCity, mCameraRect);
        
            CreatChallengeNpc();
        
            ChallengeDataService tDataService = API.DataService.Get<ChallengeDataService>();
            if (tDataService != null)
            {
                tDataService.QueryChallenge();
            }

            OnEffectPlayCompleteReverse(null);
        }


        //创建挑战NPC
        private void CreatChallengeNpc()
        {
            // Needs ChallengeDataService, the challenge XML config and the game config. The
            // disabled challenge types come from the DisableChallengeType game config, parsed into
            // ints split on ';'. Only rows whose CityType is 0 in the main city, or 1 in a
            // secondary city, get an NPC, with nine values in slots 0 to 8 as labelled below.
            ChallengeDataService tDataService = API.DataService.Get<ChallengeDataService>();
            if (tDataService == null)
            {
                return;
            }
            DChallengeConfSer tDServer = API.Serial.GetXmlSerializer<DChallengeConfSer>();
            GameConfigSerializer configserializer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (tDServer != null && configserializer != null)
            {
                List<int> tHasDisableList = new List<int>(API.Tools.ParseIntArray(configserializer.GetGameConfigById("DisableChallengeType"), ';'));
                // The NPCs are created through the running MainCitySceneService fetched from
                // API.SceneService, not through this instance, and nothing is created when that
                // service is not running.
                if (API.SceneService.StateRunning<MainCitySceneService>())
                {
                    MainCitySceneService tService = API.SceneService.Get<MainCitySceneService>();
                    if (tService != null && tService.SceneHelper != null)
                    {
                        List<DChallengeConfInfo> tDInfoList = tDServer.GetList;
                        if (tDInfoList != null && tDInfoList.Count > 0)
                        {
                            DChallengeConfInfo tDInfo = null;
                            for (int i = 0; i < tDInfoList.Count; i++)
                            {
                                tDInfo = tDInfoList[i];
                                if (tDInfo != null)
                                {
                                    int tSceneType = bMainCity ? 0 : 1;
                                    if (tDInfo.CityType == tSceneType)
                                    {
                                        VarStore tVarStore = VarStore.CreateVarStore();
                                        tVarStore.AddInt(tDInfo.ChallengeType); //0挑战类型
                                        tVarStore.AddString(tDInfo.UIChallengeName); //1挑战名称
                                        // True when the challenge type appears in the disabled
                                        // list.
                                        tVarStore.AddBool(tHasDisableList.Contains(tDInfo.ChallengeType)); //2是否可显示
                                        tVarStore.AddBool(tDataService.HasChallenge(tDInfo.ChallengeType)); //3是否有可进行的挑战
                                        tVarStore.AddString(tDInfo.OpenDateNotice); //4开启时间限制提示文本
                                        tVarStore.AddInt((int)tDInfo.OpenEra); //5开启所需时代
                                        tVarStore.AddString(tDInfo.EraNotice); //6时代限制提示文本
                                        tVarStore.AddInt(tDInfo.OpenCastleLv); //7开启所需华表等级
                                        tVarStore.AddString(tDInfo.CastleNotice); //8华表限制提示文本
                                        tService.SceneHelper.CreatNpcObject(tDInfo.NpcID, tVarStore);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns every pooled background object to the city pool under its path and clears the
        /// dictionary, so the next LoadSceneConfig pops fresh ones. It then calls Destroy on the
        /// pathing, building and NPC helpers, and stops and then destroys the effect helper. The
        /// helper instances themselves are kept and reused by the next LoadScene.
        /// </summary>
        private void UnLoadScene()
        {
            //停止背景音乐
            API.Sound.StopBGAndAmbSound();

            if (MainCitySceneConfigDic != null)
            {
                var enumer = MainCitySceneConfigDic.GetEnumerator();
                while (enumer.MoveNext())
                {
                    var temp = enumer.Current;
                    if (temp.Value!=null)
                    {
                        API.CityPool.PushItem(temp.Key,temp.Value);
                    }
                }
                MainCitySceneConfigDic.Clear();
            }

            if (SceneHelper != null)
            {
                SceneHelper.Destroy();
            }

            if (buildingHelper != null)
            {
                buildingHelper.Destroy();
            }

            if (npcAIHelper!=null)
            {
                npcAIHelper.Destroy();
            }
            if (effectHelper != null)
            {
                effectHelper.Stop();
                effectHelper.Destroy();
            }
        }


        /// <summary>
        /// The event argument is not read, and LoadScene passes null. Builds the outer visuals and
        /// NPCs, starts background music, runs the building helper's late creation and starts the
        /// loader queue again. The effect helper is initialised on its first run and only started
        /// on later runs, as tracked by its bInit flag.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            LogHelper.Log(" 流程日志： OnEffectPlayCompleteReverse  Complete");
            //创建外围资源
            if (SceneHelper != null)
            {
                SceneHelper.CreatOutVisual();
            }
            //创建NPC
            if (npcAIHelper!=null)
            {
                npcAIHelper.Init();
            }
            
            //播放背景音乐
            API.Sound.PlayBGAndAmbSound();
            buildingHelper.LateCreat();
            mLoaderQueue.Start();

            if (effectHelper != null)
            {
                if (effectHelper.bInit)
                {
                    effectHelper.Start();
                }
                else
                {
                    effectHelper.Init();
                }
            }
        }
        private void LoadMapAsync(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (oAsset != null)
            {
                GameObject tGameObject = Helper.Asset.Instantiate(oAsset) as GameObject;
                if (tGameObject != null)
                {
                    string ItemName = string.Empty;
                    Vector3 Pos = GameDefine.VECOTR3_MAX;
                    if (varStore != null && varStore.GetCount() > 0)
                    {
                        ItemName = varStore.GetString(0);
                        Pos = varStore.GetVector3(1);
                    }
                    CreatSprite(ItemName, tGameObject, Pos);
                }
            }
        }
        
        /// <summary>
        /// 初始化场景边界
        /// </summary>
        private void InitBounds()
        {
            // Depends on LoadSceneConfig having set mCitySceneConfig; without it, neither bounds
            // nor fog are set.
            if (mCitySceneConfig == null)
            {
                return;
            }
            var tCamera = API.Camera.MainCityCamera;
            if (tCamera != null)
            {
                // Adds an RtsCameraControl if the camera has none, so bounds can be applied on the
                // first load.
                var controller = tCamera.GetComponent<RtsCameraControl>();
                if (controller == null)
                {
                    controller = tCamera.gameObject.AddComponent<RtsCameraControl>();
                }

                if (controller != null)
                {
                    // Bounds come from element 0 of each config array and the 16:9 ratio at
                    // Resolutions[0], whatever the device screen; the camera then jumps to the
                    // start position at z 0.
                    controller.InitBounds(mCitySceneConfig.BoundMaxX[0], mCitySceneConfig.BoundMinX[0], mCitySceneConfig.BoundMaxY[0], mCitySceneConfig.BoundMinY[0], mCameraRect, Resolutions[0]);
                    controller.JumpTo(new Vector3(vStartCameraPos.x, vStartCameraPos.y, 0), true);
                }

                CreateMainSceneFog();
            }
        }
        /// <summary>
        /// Adds a Blend2Camera_Fog component when it is missing and sets its MultiColor from the
        /// scene effect colour config entry for MainCityScene; without a serializer or entry, the
        /// colour is left unchanged.
        /// </summary>
        private void CreateMainSceneFog()
        {
            if (API.Camera.MainCityCamera != null)
            {
                var serializer = API.Serial.GetXmlSerializer<DSceneEffectColorSer>();
                Blend2Camera_Fog fogController = API.Camera.MainCityCamera.GetComponent<Blend2Camera_Fog>();
                if (fogController == null)
                {
                    fogController = API.Camera.MainCityCamera.gameObject.AddComponent<Blend2Camera_Fog>();
                }
                if (fogController != null && serializer != null)
                {
                    var fogInfo = serializer.GetBySceneType(SceneManager.SceneType.MainCityScene);
                    if (fogInfo != null)
                    {
                        fogController.MultiColor = fogInfo.color;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the camera bounds again: unlike InitBounds, it adds no controller, calls
        /// ResetDistance first and does not move the camera.
        /// </summary>
        public void FreshBounds()
        {
            if (mCitySceneConfig == null)
            {
                return;
            }
            var tCamera = API.Camera.MainCityCamera;
            if (tCamera != null)
            {
                var controller = tCamera.GetComponent<RtsCameraControl>();
                if (controller != null)
                {
                    controller.ResetDistance();
                    controller.InitBounds(mCitySceneConfig.BoundMaxX[0], mCitySceneConfig.BoundMinX[0], mCitySceneConfig.BoundMaxY[0], mCitySceneConfig.BoundMinY[0], mCameraRect, Resolutions[0]);
                }
            }
        }

        /// <summary>
        /// Clears the city binding and closes panels, effects and music, but leaves scene objects
        /// and helpers in place; they are removed by UnLoadScene on a reload or in Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                CurQueryCount = 0;
                CityUID = string.Empty;
                ClosePanles();

                if (effectHelper!=null)
                {
                    effectHelper.Stop();
                }
                //停止背景音乐
                API.Sound.StopBGAndAmbSound();

                LogHelper.Log(" 流程日志： MainCitySceneService Stop ");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each panel is handled only if it is running; MainPanelService is stopped, while the
        /// others are closed.
        /// </summary>
        private void ClosePanles()
        {
            if (API.UIService.StateRunning<MainCityPanelService>())
            {
                API.UIService.Close<MainCityPanelService>();
            }
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Stop<MainPanelService>();
            }
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                API.UIService.Close<HeadInfoPanelService>();
            }
            if (API.UIService.StateRunning<UnLockRegionPanelService>())
            {
                API.UIService.Close<UnLockRegionPanelService>();
            }
            if (API.UIService.StateRunning<BuildFunctionPanelService>())
            {
                API.UIService.Close<BuildFunctionPanelService>();
            }
            if (API.UIService.StateRunning<BuildSpeedUpPanelService>())
            {
                API.UIService.Close<BuildSpeedUpPanelService>();
            }
        }

        /// <summary>
        /// Binds the data service again to the current CityUID and refreshes in
        /// OnResetNainCityData; it returns false only when that binding fails.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                if (DataService != null)
                {
                    if (!DataService.SetCityUID(CityUID, OnResetNainCityData))
                    {
                        LogHelper.LogError("MainCityDataService SetCityUID  is Faild ");
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// On success, resets the pathing and building data and the running head-info and main-city
        /// panels, and closes the building function panel; on failure nothing changes.
        /// </summary>
        private void OnResetNainCityData(bool obj)
        {
            if (obj)
            {
                if (SceneHelper != null)
                {
                    SceneHelper.ResetMainCityData();
                }
                if (buildingHelper != null)
                {
                    buildingHelper.Reset();
                }

                if (API.UIService.StateRunning<HeadInfoPanelService>())
                {
                    API.UIService.Get<HeadInfoPanelService>().Reset();
                }

                if (API.UIService.StateRunning<MainCityPanelService>())
                {
                    API.UIService.Get<MainCityPanelService>().Reset();
                }

                if (API.UIService.StateRunning<BuildFunctionPanelService>())
                {
                    API.UIService.Close<BuildFunctionPanelService>();
                }
            }
        }

        /// <summary>
        /// Undoes Create: removes the network callback, the role property binding and the switch
        /// event, then unloads scene content and closes the two data services if they are running.
        /// It then drops the background root reference and destroys the loader queue, and only then
        /// calls base.Destroy, whose result is returned.
        /// </summary>
        public override bool Destroy()
        {
            API.Recived.UnRegistCustomCallback((int) CUSTOM_MESSAGE.CM_MOVESERVICE, OnReciveBuildConstructMsg);
            API.Role.UnBindProp("InnerCityStyle",InnerCityStyle);
            API.Event.Remove(EventDefine.Scene_Switch_C2C, ReLoadCity);
            UnLoadScene();

            mCitySceneConfig = null;

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                API.DataService.Close<MainCityDataService>();
            }

            if (API.DataService.StateRunning<TechnologyDataService>())
            {
                API.DataService.Close<TechnologyDataService>();
            }

            _background = null;

            if (mLoaderQueue != null)
            {
                mLoaderQueue.Destroy();
            }

            LogHelper.Log("流程日志：MainCitySceneService Destroy ");

            return base.Destroy();
        }
    }
}
