/*
 * Lists candidate forts in a looping horizontal scroll and passes cell clicks on to whoever
 * listens on the panel. OnShow reads the target coordinates, march type and target name from
 * VarStore slots 0 to 3 and sets the title for fight or defend marches. It then dispatches
 * AFTER_SHOW_PANEL with a null payload. UpdateFort fills the scroll and checks ownership at the
 * stored target coordinates, so its warning text matches the current target only once OnShow has
 * stored them. Clicking the background mask asks for the panel to close, and OnDestroy detaches
 * the listeners attached in OnStart.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using System.Collections.Generic;
using System.Collections;
using Civilization.GameLogic.Scene.World;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic;
using UnityEngine.UI;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using UnityEngine.Events;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
namespace Civilization.GameLogic.UI
{
    public class ChooseFortPanel : IPanel
    {
        private LoopHorizontalScrollRect FortScroll;

        private Button mBtnCloseBG;

        private CText mWarningTxt;

        private CText mTitleTxt;

        /// <summary>
        /// The scroll's cells raise events with this id and OnClickFortCityEvent; the handlers
        /// re-dispatch the same event object from the panel, so panel listeners get the cell event
        /// unchanged.
        /// </summary>
        public const int OnClickFortItemEvent = 1001;

        public const int OnClickFortCityEvent = 1002;

        public const int AFTER_SHOW_PANEL = 2001;

        // 目标点位置
        private int mTargetPosX = 0;
        /// <summary>
        /// Both coordinates stay 0 until OnShow receives a VarStore.
        /// </summary>
        private int mTargetPosY = 0;
        // 行军类型
        private MarchType mMarchType;
        // 目标点 名称
        private string mTargetName;

        public ChooseFortPanel():
            base("ChooseFortPanel")
        {
        }

        public override void OnStart()
        {
            FortScroll = GetChild<LoopHorizontalScrollRect>("UI/FortScroll");
            // The cell class is set before any data is filled, so every cell the scroll builds is
            // a FortItemCell.
            FortScroll.SetCellClass<FortItemCell>();
            FortScroll.AddEventListener(OnClickFortItemEvent, OnClickFortItemCell);
            FortScroll.AddEventListener(OnClickFortCityEvent, OnClickFortCityCell);

            mBtnCloseBG = GetChild<Button>("UI/BGMask");
            mBtnCloseBG.onClick.AddListener(OnClickBtnCloseHandler);

            mWarningTxt = GetChild<CText>("UI/Warning");

            mTitleTxt = GetChild<CText>("UI/Text (1)");
        }

        public void OnClickFortItemCell(BubbleEventBase b)
        {
            DispatchEvent(b);
        }
        public void OnClickFortCityCell(BubbleEventBase b)
        {
            DispatchEvent(b);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // With a null VarStore the target, march type and name keep their earlier values, or
            // their defaults on the first show.
            if (varStore != null)
            {
                mTargetPosX = varStore.GetInt(0);
                mTargetPosY = varStore.GetInt(1);
                mMarchType = (MarchType)varStore.GetInt(2);
                mTargetName = varStore.GetString(3);
                // March types other than fight and defend leave the title text as it was.
                switch (mMarchType)
                {
                    case MarchType.PURPOSE_TYPE_FIGHT:
                        if (mTitleTxt != null)
                        {
                            mTitleTxt.text = API.Text.GetUIString("UIRedeploy62");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_Defend:
                        if (mTitleTxt != null)
                        {
                            mTitleTxt.text = API.Text.GetUIString("UIRedeploy63");
                        }
                        break;
                }
            }

            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL,null));
        }

        private void FakeUpdateUI()
        {
        }

        public void UpdateFort(List<FortItemCellData> fortInfoList)
        {
            if (fortInfoList == null)
            {
                return;
            }
            // Old cells are cleared before refilling; the scroll receives an ArrayList copy of the
            // list's contents.
            FortScroll.ClearCells(false);
            FortScroll.SetObjectsToFill(new ArrayList(fortInfoList));

            // allianceFlag : 1 本联盟，2.无联盟。默认2
            int allianceFlag = 2;
            // 先把用户等级设置为默认值
            int defFortLevelValue = 0;
            // 获取据点坐标
            WorldBuildInfo info = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mTargetPosX, (ushort)mTargetPosY);
            // Building info at the target is checked first, and tile info only when there is no
            // building. A target with neither alliance nor player name, or one whose alliance
            // equals the player's non-empty guild name, sets the flag to 1. Any other target, or a
            // missing building and tile, keeps 2.
            if (info != null)
            {
                // 建筑信息存在
                if (string.IsNullOrEmpty(info.AllianceName) && string.IsNullOrEmpty(info.PlayerName))
                {
                    // 该建筑是野怪建筑
                    allianceFlag = 1;
                }
                else if (info.AllianceName == API.Role.GuildName && !string.IsNullOrEmpty(API.Role.GuildName))
                {
                    // 该建筑同属于一个联盟
                    allianceFlag = 1;
                }
            }
            else
            {
                TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mTargetPosX, (ushort)mTargetPosY);
                if (tile != null)
                {
                    // tile 信息存在
                    if (string.IsNullOrEmpty(tile.AllianceName) && string.IsNullOrEmpty(tile.PlayerName))
                    {
                        // 该建筑是野怪建筑
                        allianceFlag = 1;
                    }
                    else if (tile.AllianceName == API.Role.GuildName && !string.IsNullOrEmpty(API.Role.GuildName))
                    {
                        allianceFlag = 1;
                    }
                }
            }
            // 取出有效范围内据点和要塞的最高等级
            FortItemCellData castData = null;
            // Takes the highest build level among type 1 entries within distance 50 and type 0
            // entries within 200. For example, a type 1 at distance 40 with level 5 and a type 0
            // at distance 250 with level 7 give 5; other types are ignored and the value stays 0
            // when nothing qualifies.
            for (int i = 0; i < fortInfoList.Count; i++)
            {
                castData = fortInfoList[i];
                // 如果是要塞
                if (castData.nFortType == 1)
                {
                    // 如果在50W 距离以内
                    if (castData.Distance <= 50f)
                    {
                        // 获取要塞等级
                        if (castData.nBuildLevel > defFortLevelValue)
                        {
                            defFortLevelValue = castData.nBuildLevel;
                        }
                    }
                }
                // 如果是据点
                else if (castData.nFortType == 0)
                {
                    // 是否有效范围内
                    if (castData.Distance <= 200f)
                    {
                        if (castData.nBuildLevel > defFortLevelValue)
                        {
                            defFortLevelValue = castData.nBuildLevel;
                        }
                    }
                }
            }


            // 当无合适的兵种进行出征时，进行相应的提示
            mWarningTxt.gameObject.SetActive(fortInfoList.Count == 0);
            // The warning is visible only when the list is empty, but its text is still set every
            // time. Flag 2 selects UI_NoneFort and flag 1 selects UI_NoneFort2.
            if (allianceFlag >= 2)
            {
                mWarningTxt.text = API.Text.GetUIString("UI_NoneFort");
            }
            else
            {
                mWarningTxt.text = API.Text.GetUIString("UI_NoneFort2");
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        private void OnClickBtnCloseHandler()
        {
            // The close request is sent as a panel event rather than handled here.
            DispatchEvent(new UIEvent((int)GameEvent.CLOSE_THIS_PANEL, null));
        }

        public override void OnDestroy()
        {
            // Each block is guarded so destroying works even if OnStart never assigned these
            // fields; references are nulled after detaching.
            if(FortScroll != null)
            {
                FortScroll.RemoveEventListener(OnClickFortItemEvent, OnClickFortItemCell);
                FortScroll.RemoveEventListener(OnClickFortCityEvent, OnClickFortCityCell);
                FortScroll.ClearCells(false);
                FortScroll = null;
            }
            if (mBtnCloseBG != null)
            {
                mBtnCloseBG.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnCloseBG = null;
            }
            // The base destroy runs last, after every listener this panel added has been removed.
            base.OnDestroy();
        }
    }
}
