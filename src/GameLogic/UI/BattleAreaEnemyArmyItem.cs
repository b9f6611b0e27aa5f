/*
 * Fills an arena list entry for an opposing army from a VarStore. Slot 0 holds an EnemyArmyInfo
 * and slot 1 holds the selection flag. OnStart resolves the child widgets once under mRoot. OnShow
 * runs the base hero display and then writes the entry's values into those widgets. OnDestroy
 * drops the widget references before the base teardown.
 */
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class BattleAreaEnemyArmyItem : HeroItemBase
    {
        private GameObject mSelectedState;      //选中状态
        private CText mPlayerName;  // 玩家名称        

        private CText mRank;                 // 名次
        private CText mScore;                       //历史积分
        /// <summary>
        /// 构造
        /// </summary>
        public BattleAreaEnemyArmyItem(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            // The paths are relative to mRoot, and OnShow null-checks each widget field, so a
            // lookup that finds nothing leaves that part of the entry untouched.
            mSelectedState = API.UITools.GetChild("SelectedState", mRoot);
            mPlayerName = API.UITools.GetChild<CText>("EnemyInfo/Player/txtCityName", mRoot);
            mRank = API.UITools.GetChild<CText>("EnemyInfo/txtRank", mRoot);
            mScore = API.UITools.GetChild<CText>("EnemyInfo/txtScore", mRoot);
        }

        /// <summary>
        /// 显示
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);

            // With no VarStore only the base display runs, and the selection marker, name, rank
            // and score keep whatever they showed before.
            if (varStore != null)
            {
                EnemyArmyInfo model = varStore.GetObject(0) as EnemyArmyInfo;
                bool isSelected = varStore.GetBool(1);

                if (mSelectedState != null)
                {
                    mSelectedState.gameObject.SetActive(isSelected);
                }

                // NPC opponents store a text key as their name, so the name goes through the UI
                // string table; a player's name is shown exactly as given.
                if (mPlayerName != null)
                {
                    //副本机器人        
                    if (model.Type == EnemyType.NPC)
                        mPlayerName.text = API.Text.GetUIString(model.Name);
                    //玩家
                    else
                        mPlayerName.text = model.Name;
                }
                if (mRank != null)
                {
                    // The rank and the score are each formatted into their own UI string template.
                    mRank.text = API.Text.GetUIString("UI_BattleArena_20", model.Rank);
                }
                if (mScore != null)
                {
                    mScore.text = API.Text.GetUIString("UI_BattleArena_48", model.Score);
                }
                // These calls reset the shared hero-item visuals: no state text, an untinted icon,
                // an enabled button and a zero army timer, with the name background and amount
                // hidden.
                SetTextGeneralState(string.Empty);
                SetHeroIconColor(Color.white);
                SetButton(true);
                SetArmyStateTime(0);
                NameBg.SetActive(false);
                mAmount.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void OnDestroy()
        {
            mSelectedState = null;
            mPlayerName = null;
            mRank = null;
            mScore = null;
            base.OnDestroy();
        }
    }
}
