/*
 * Sub-panel that lists armies in a recycling scroll list; selecting one of the player's own armies
 * opens the formation panel for it. OnStart binds the list and creates a hidden SetSubUI from the
 * "SetSub" child. OnArmyList replaces the rows, and OnDestroy unhooks the selection event and
 * tears down both parts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Core;
using Civilization.Launch;

using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Object = UnityEngine.Object;

namespace Civilization.GameLogic.UI
{
    public class ArmyUI : ISubUI
    {
        LoopScrollRect mRect = null;
        SetSubUI mSetSubUI;

        public int mnDataX = 0;
        public int mnDataY = 0;
        public ArmyUI(GameObject go) : base(go)
        {
            
        }

        public override void OnStart()
        {
            // The "Scroll" child must exist, because mRect is used here without a null check.
            mRect = API.UITools.GetChild<LoopScrollRect>("Scroll", mGo);
            mRect.SetCellClass<ChooseRepatriateArmyLoopScrollItem>();
            mRect.SelectedIndex = 0;
            mRect.AddEventListener(ChooseRepatriateArmyLoopScrollItem.Repatriate_ChooseArmy, OnSelectedArmy);

            //设置面板
            var go = API.UITools.GetChild( "SetSub", mGo);
            if(go != null)
            {
                mSetSubUI = new SetSubUI(go);
                mSetSubUI.Active = false;
            }            
        }

        /// <summary>
        /// Ignores rows without RepatriateArmyData and armies whose player name differs from the
        /// current role's. A missing city UID is looked up by army UID only while ArmyInfoService
        /// is running; if that fails, the UID stays empty. FortFormationSvr then opens with the
        /// city UID, the army UID and -1.
        /// </summary>
        void OnSelectedArmy(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            var data = evt.data.GetObject(0) as RepatriateArmyData;
            if(data == null)
            {
                return;
            }

            if(!data.strPlayerName.Equals(API.Role.Name))
            {
                return;
            }

            var cityUid = data.strCityUID;
            //如果没有城市ID 应该是行军队伍 获取行军配置中的城市ID
            if(string.IsNullOrEmpty(cityUid) && API.DataService.StateRunning<ArmyInfoService>())
            {
                ServerData.ArmyInfo info = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(data.strArmyUID);
                if(info != null)
                {
                    cityUid = info.strCityUID;
                }
            }

            VarStore param = VarStore.CreateVarStore();            
            param.AddString(cityUid);
            param.AddString(data.strArmyUID);
            param.AddInt(-1);            
            API.UIService.Open<FortFormationSvr>(param);
        }

        public override void OnDestroy()
        {
            if(mRect != null)
            {
                mRect.RemoveEventListener(ChooseRepatriateArmyLoopScrollItem.Repatriate_ChooseArmy, OnSelectedArmy);
                mRect.ClearCells(false);
                mRect = null;
            }

            if(mSetSubUI != null)
            {
                mSetSubUI.OnDestroy();
            }
        }

        /// <summary>
        /// Clears the existing cells first, so a null list leaves the view empty. The members are
        /// wrapped in a new ArrayList for SetObjectsToFill and rebuilt from index 0.
        /// </summary>
        public void OnArmyList( List<RepatriateArmyData> members ) 
        {
            if(mRect == null)
            {
                return;
            }
            mRect.ClearCells(false);
            if(members == null)
            {
                return;
            }

            mRect.SetObjectsToFill(new System.Collections.ArrayList(members));
            mRect.RefillCells(0);
        }

    }
}
