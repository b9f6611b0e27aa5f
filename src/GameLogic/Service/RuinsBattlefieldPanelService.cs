/*
 * Shows a list of era regions loaded through the DEraRegionSer XML serializer and lets the player
 * jump the world map to a region's center. Start hands the list to the panel and subscribes to its
 * close and item-click events, and Stop unsubscribes and destroys the panel. Clicking an item
 * closes the service. Outside the main scene it first returns to the world scene at the main city
 * and waits for the reverse-effect completion event before jumping to the stored center.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class RuinsBattlefieldPanelService : BaseService 
    {
        private RuinsBattlefieldPanel mRuinsBattlefieldPanel;
        /// <summary>
        /// Store the clicked region's center across the scene switch, so
        /// OnEffectPlayCompleteReverse can jump there once the world scene is ready.
        /// </summary>
        private int mCenterX;
        private int mCenterY;
        public RuinsBattlefieldPanelService() : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
                return true;

            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        { 
            if (!base.Start(varStore))     
                return base.Start(varStore);

            DEraRegionSer aDEraRegionSer = API.Serial.GetXmlSerializer<DEraRegionSer>();
            // Without the serializer no panel is shown, yet Start still reports success.
            if (aDEraRegionSer != null)
            {
                List<DEraRegionInfo> aList = aDEraRegionSer.GetEraRegionInfo();
                VarStore aVar = VarStore.CreateVarStore();
                aVar.AddObject(aList);
                mRuinsBattlefieldPanel = Helper.GUI.ShowPanel<RuinsBattlefieldPanel>(aVar);
                if(mRuinsBattlefieldPanel!=null)
                {
                    mRuinsBattlefieldPanel.AddEventListener(RuinsBattlefieldPanel.RuinsBattlefieldPanelCloseEvent, OnCloseBtnClick);
                    mRuinsBattlefieldPanel.AddEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
                }
            }

            return true;
        }
        
        public override bool Stop()
        {
            if (!base.Stop())
                return base.Stop();

            if (mRuinsBattlefieldPanel != null)
            {
                mRuinsBattlefieldPanel.RemoveEventListener(RuinsBattlefieldPanel.RuinsBattlefieldPanelCloseEvent, OnCloseBtnClick);
                mRuinsBattlefieldPanel.RemoveEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
                // The panel is destroyed rather than hidden, so each Start builds it anew from
                // fresh region data.
                Helper.GUI.DestroyPanel<RuinsBattlefieldPanel>();

            }
            return true;
        }

        public override bool Reset()
        {
            if(!base.Reset())
                return base.Reset();

            // Restarts without a VarStore; Start reads its data from the serializer rather than
            // from varStore.
            this.Stop();
            this.Start();
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy()) return base.Destroy();
           
            return true;
        }
        #region

        void OnCloseBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Close<RuinsBattlefieldPanelService>();
            
        }


        void OnRuinsBattleScrollItemBtnClick(BubbleEventBase bEvent)
        {
            // Closing first runs Stop, which removes the listeners and destroys the panel, but the
            // handler keeps reading the click data from bEvent afterwards.
            API.UIService.Close<RuinsBattlefieldPanelService>();
            BubbleEvent aEvent = bEvent as BubbleEvent;
            if (aEvent != null)
            {
                if (aEvent.data != null)
                {
                    Civilization.GameLogic.Xml.Serializer.DEraRegionInfo aDEraRegionInfo = aEvent.data.GetObject(0) as Civilization.GameLogic.Xml.Serializer.DEraRegionInfo;
                    if (aDEraRegionInfo != null)
                    {
                        mCenterX = aDEraRegionInfo.CenterX;
                        mCenterY = aDEraRegionInfo.CenterY;
                        API.UIService.Close<ResearchPanelService>();
                        if (API.Scene.CurSceneType != Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
                        {
                             // The scene change goes to the main city first, and the target center
                             // is applied only after the transition effect reports completion.
                             API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                             API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                        }
                        else
                        {
                                WorldMapManager.Instance.OnWorldMapGotoPos(aDEraRegionInfo.CenterX, aDEraRegionInfo.CenterY,true);
                        }


                    }
                }
            }
            
        }
        void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            // Unsubscribes before jumping, so the handler runs once for each scene switch that
            // added it.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
             WorldMapManager.Instance.OnWorldMapGotoPos(mCenterX, mCenterY, true);
        }
        #endregion
    }
}
