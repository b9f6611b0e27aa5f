/*
 * Hero list entry that shows where an army is and whether it can be picked. OnStart finds the
 * city, timer and location widgets and binds the go-to button. OnShow takes an ArmyItem from slot
 * 0 of the VarStore and fills the location area. It then sets the state text, icon tint and button
 * from the army's movement status first, then its static status, then the general's hurt or tired
 * timer. The go-to button closes the army chooser, opens the main panel and moves the world map to
 * the army's return coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.View;
using Civilization.GameLogic.View.Item;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.View.Item
{
   public class ArmyHeroItem : HeroItemBase
    {
        /// <summary>
        /// 城市名称
        /// </summary>
        private CText mCityName;
        /// <summary>
        /// 计时器
        /// </summary>
        private CText mTimer;
        private ArmyItem mItem;
        private GameObject mPositionRoot;
        private CText Position;
        private CButton mGoTo;

        public ArmyHeroItem(GameObject go) : base(go)
        {
        }

        public override void OnStart()
        {
            mTimer = API.UITools.GetChild<CText>("Timer", mRoot);
            mCityName = API.UITools.GetChild<CText>("CityName", mRoot);
            mPositionRoot = API.UITools.GetChild("Location", mRoot);
            Position = API.UITools.GetChild<CText>("Location/txtPosition", mRoot);
            mGoTo = API.UITools.GetChild<CButton>("Location/btnGoTo", mRoot);
            // This listener is bound before base.OnStart, and OnDestroy removes the same one.
            mGoTo.onClick.AddListener(this.GotoTargetHandler);
            base.OnStart();
        }

        private void GotoTargetHandler()
        {
            // Armies inside the city show no map position, so the tap does nothing for them.
            if (mItem !=null &&! mItem.bInnerCity) 
            {
                // The jump happens only from the main scene; in any other scene the tap is
                // ignored.
                if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
                {
                    // The chooser closes and the main panel opens before the map is moved.
                    API.UIService.Close<ChooseArmyPanelService>();
                    API.UIService.OpenGround<MainPanelService>();
                    WorldMapManager.Instance.OnWorldMapGotoPos(mItem.army.nReturnX, mItem.army.nReturnY, true);
                }
            }
            
        }

        /// <summary>
        /// 侦听视野特效播完事件
        /// </summary>
        /// <param name="oEvent">O event.</param>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            if (mItem != null && !mItem.bInnerCity)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(mItem.army.nReturnX, mItem.army.nReturnY, true);
                // The handler removes itself after the first jump. For an in-city army it stays
                // registered.
                API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            }
        }

        /// <summary>
        /// 设置自身数据
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);
            if (varStore != null)
            {
                mItem = varStore.GetObject(0) as ArmyItem;
               
                // The name background is hidden here; ShowCurrent turns it back on for in-city
                // armies.
                NameBg.SetActive(false);

                ShowCurrent();

                // Movement status takes priority, so a moving army gets a grey icon and a disabled
                // button whatever its static status is. The text key is "ArmyDynamicStatus" plus
                // the enum int, so value 2 gives "ArmyDynamicStatus2".
                if (mItem.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyDynamicStatus", ((int)mItem.army.GetMoveStatus()))));
                    SetHeroIconColor(Color.grey);
                    SetButton(false);
                }
                else if (mItem.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
                {
                    SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyStaticStatus", ((int)mItem.army.Status))));
                    SetHeroIconColor(Color.grey);
                    SetButton(false);
                }
                else
                {
                    // Only an army with neither status gets a white icon, an enabled button and no
                    // state text.
                    SetTextGeneralState(string.Empty);
                    SetHeroIconColor(Color.white);
                    SetButton(true);
                }

                // Hurt time wins over tired time. The remaining time is the end time minus server
                // now, so hurt until 1000 at now 940 gives 60. If neither end time is later than
                // now, 0 is passed.
                if (general.lHurtTime > API.GameTime.GetServerTimestamp)
                {
                    SetArmyStateTime(general.lHurtTime - API.GameTime.GetServerTimestamp);
                }
                else if (general.lTiredToTime > API.GameTime.GetServerTimestamp)
                {
                    SetArmyStateTime(general.lTiredToTime - API.GameTime.GetServerTimestamp);
                }
                else
                {
                    SetArmyStateTime(0);
                }             
            }
           
        }

        /// <summary>
        /// 显示目前集结点
        /// </summary>
        private void ShowCurrent()
        {
            if (mItem != null)
            {
                if (!mItem.bInnerCity)
                {
                    NameBg.SetActive(false);
                    // City name and timer come straight from the ArmyItem's preformatted strings.
                    mCityName.text = (mItem.ArmyPos);
                    mTimer.text = (mItem.StrTimer);

                    // The position shows as "x,y" from the army's return coordinates, the same
                    // ones the go-to button jumps to.
                    Position.text = API.StringHelper.StringBuilder(mItem.army.nReturnX, ",", mItem.army.nReturnY);
                }
                //处于城内
                else
                {
                    // In-city entries clear all location text and show the name background
                    // instead.
                    mCityName.text = string.Empty;
                    mTimer.text = string.Empty;
                    NameBg.SetActive(true);
                    Position.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// 隐藏控件
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        

        public override void OnDestroy()
        {
            if (mGoTo != null)
            {
                // This removes the listener bound in OnStart before the button reference is
                // dropped.
                mGoTo.onClick.RemoveListener(this.GotoTargetHandler);
                mGoTo = null;
            }
            
            mCityName = null;
            mTimer.text = null;
            base.OnDestroy();
        }
    }
}
