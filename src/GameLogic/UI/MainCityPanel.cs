/*
 * Drives the main-city screen. OnStart binds two build queues, keys 1 and 2, to child nodes,
 * passes their speed-up and position events upward, and creates a hidden technology view. OnShow
 * fills in the city name from the data services, then hands the passed store's entries to the
 * technology view and the two queues. UpdateItem later routes a single building update to the
 * right queue. Closing asks for a scene switch to the main city's coordinates, and OnDestroy tears
 * down the queues and listeners.
 */
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Lanuch.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class MainCityPanel : IPanel
    {
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private Button mCloseButton;

        private RectTransform mBuildItem;
        private GameObject mBuildItem1;
        private GameObject mBuildItem2;
        private CText mCityName;

        private MainCityTechnology Technology;
        
        /// <summary>
        /// Keys 1 and 2 are added in OnStart; OnShow and UpdateItem index both keys directly, so
        /// they rely on OnStart having run.
        /// </summary>
        private DictionaryEx<int, BuildQueue> mBuildQueueDic = new DictionaryEx<int, BuildQueue>();

        public MainCityPanel()
            : base("MainCityPanel", true)
        {
            OnImmediatelyDestroy = false;
        }

        public override void OnStart()
        {
            mCloseButton = GetChild<Button>("CloseBtn");
            mCloseButton.onClick.AddListener(OnCloseMainCityPanelHander);
            
            mBuildItem = GetChild<RectTransform>("Item/worldnode");
            mBuildItem1 = GetChild("Item/worldnode/Item1");
            BuildQueue queue1 = new BuildQueue(mBuildItem1,1);
            queue1.OnStart();
            queue1.AddEventListener(BuildQueue.FreeSpeedUp, OnClickFreeSpeedUp);
            queue1.AddEventListener(BuildQueue.LocalPosition, OnLocalHanlder);
            mBuildQueueDic.Add(1,queue1);
            
            mBuildItem2 = GetChild("Item/worldnode/Item2");
            BuildQueue queue2 = new BuildQueue(mBuildItem2,2);
            queue2.OnStart();
            queue2.AddEventListener(BuildQueue.FreeSpeedUp, OnClickFreeSpeedUp);
            queue2.AddEventListener(BuildQueue.LocalPosition, OnLocalHanlder);
            mBuildQueueDic.Add(2,queue2);

            mCityName = GetChild<CText>("CityName/CityNameTex");
            Technology = new MainCityTechnology(GetChild("Technology"));
            // Hidden here; OnShow calls Open on it only when the store's first entry is a
            // ScieTechInfo.
            Technology.Active = false;
            
            base.OnStart();
        }

        /// <summary>
        /// Both queue handlers re-dispatch the queue's event unchanged from this panel, so
        /// listeners on the panel receive queue clicks.
        /// </summary>
        private void OnLocalHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnClickFreeSpeedUp(BubbleEventBase Event)
        {
            DispatchEvent(Event);
        }

        void OnCloseMainCityPanelHander()
        {
            // Closes the panel, then sends Scene_Switch with three ints: 2, followed by the main
            // city's x and y.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddInt(2);
            varstore.AddInt(API.Role.MainCityPos.x);
            varstore.AddInt(API.Role.MainCityPos.y);
            API.Event.Send(EventDefine.Scene_Switch, varstore);
        }

        public override void OnShow(VarStore varstore)
        {
            base.OnShow(varstore);

            // In this launch mode the scaler's reference resolution is forced to 1600x900 and
            // applied at once.
            if (Launch.LaunchInfo.bWin)
            {
                mCanvasScaler.referenceResolution = new Vector2(1600, 900);
                mCanvasScaler.ForceScale();
            }

            // The city name is set only when both services are running and a city exists for the
            // stored UID; otherwise the text keeps its previous value. The main city uses the
            // fixed UICityNameMain string, and other cities look up their own name key.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var MainCityDS = API.DataService.Get<MainCityDataService>();
                if (MainCityDS != null)
                {
                    if (API.DataService.StateRunning<CityInfoService>())
                    {
                        var cityInfoDS = API.DataService.Get<CityInfoService>();
                        if (cityInfoDS != null)
                        {
                            var city = cityInfoDS.GetCityByUID(MainCityDS.strCityUID);
                            if (city != null)
                            {
                                if (city.nMainCity)
                                    mCityName.text = API.Text.GetUIString("UIRoleCityName", API.Role.Name,
                                        API.Text.GetUIString("UICityNameMain"));
                                else
                                    mCityName.text = API.Text.GetUIString("UIRoleCityName", API.Role.Name,
                                        API.Text.GetUIString(city.strName));
                            }
                        }
                    }
                }
            }
            
            // With no data both queues are shown empty, and the item offset at the end is not
            // applied.
            if (varstore == null || varstore.GetCount() == 0)
            {
                mBuildQueueDic[1].OnShow(null);
                mBuildQueueDic[2].OnShow(null);
                return;
            }

            // Expected layout: slot 0 is a ScieTechInfo, and slots 1 and 2 hold building info for
            // queues 1 and 2. A missing or differently typed slot becomes null, so that queue is
            // shown empty.
            ScieTechInfo info = varstore.GetObject(0) as ScieTechInfo;
            if (info != null && Technology != null)
            {
                var varstore1 = VarStore.CreateVarStore();
                varstore1.AddObject(info);
                Technology.Open(varstore1);
            }

            SBuildingInfo buildinfo1 =null;
            if (varstore.GetCount()>1)
            {
                buildinfo1=varstore.GetObject(1) as SBuildingInfo;
            }
            mBuildQueueDic[1].OnShow(buildinfo1);
            
            SBuildingInfo buildinfo2 = null;
            if (varstore.GetCount() > 2)
            {
                buildinfo2 = varstore.GetObject(2) as SBuildingInfo;
            }
            mBuildQueueDic[2].OnShow(buildinfo2);
            
            
            if (mBuildItem!=null)
            {
                // x is shifted by the MarchDeviation setting: with a deviation of 10 the node sits
                // at (-463, 58).
                mBuildItem.anchoredPosition = new Vector2(-473+API.Setting.MarchDeviation, 58);
            }
        }

        public void UpdateItem(SBuildingInfo Item)
        {
            if (mBuildQueueDic == null|| mBuildQueueDic.Count==0)
            {
                return;
            }

            // Routing order: a queue already holding the same build type and chunk gets the
            // update. Otherwise the first queue not in use, 1 before 2, takes it, and if both are
            // busy the update is dropped with a warning. Example: queue 1 is busy with another
            // building and queue 2 is free, so queue 2 shows the item.
            if (mBuildQueueDic[1].mBuildType == Item.mBuildType &&
                mBuildQueueDic[1].mBlanKID == Item.mChunkID)
            {
                mBuildQueueDic[1].OnShow(Item);
            }
            else if (mBuildQueueDic[2].mBuildType == Item.mBuildType &&
                     mBuildQueueDic[2].mBlanKID == Item.mChunkID)
            {
                mBuildQueueDic[2].OnShow(Item);
            }
            else if (mBuildQueueDic[1].bUseing == false)
            {
                mBuildQueueDic[1].OnShow(Item);
            }
            else if (mBuildQueueDic[2].bUseing == false)
            {
                mBuildQueueDic[2].OnShow(Item);
            }
            else
            {
                Launch.Helpers.LogHelper.LogWarning("Building Queue is Full");
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (Technology != null)
            {
                Technology.OnDestroy();
            }
            if (mCloseButton != null)
            {
                mCloseButton.onClick.RemoveListener(OnCloseMainCityPanelHander);
            }
            
            // Each queue is unsubscribed from FreeSpeedUp and destroyed before the dictionary is
            // emptied.
            for (int i = 0; i < mBuildQueueDic.Count; i++)
            {
                BuildQueue queue = mBuildQueueDic.GetValue(i);
                if (queue != null)
                {
                    queue.RemoveEventListener(BuildQueue.FreeSpeedUp, OnClickFreeSpeedUp);
                    queue.OnDestroy();
                }
            }
            mBuildQueueDic.Clear();
            
            base.OnDestroy();
        }
    }

}
