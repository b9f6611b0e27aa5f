/*
 * Shows one enemy entry in an arena army list, switching between a soldier card view and a general
 * view depending on the enemy type. Init looks up the three child groups and wraps the same game
 * object in both a general view and a card view, routing clicks from both into one handler.
 * SetData hides every group, then shows and fills the group that matches the data. A click from
 * either view is re-sent as ARMYCLICKEVENT carrying the cell's current data, and Destroy unhooks
 * both views before the base class tears down.
 */
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.Core;

namespace Civilization.GameLogic.UI
{
    public class ArenaEnemyArmyItemCell : ScrollCellBase
    {
        /// <summary>
        /// Event id bubbled to the list owner when either view inside this cell is clicked.
        /// </summary>
        public const int ARMYCLICKEVENT = 2002;
        private BattleAreaEnemyArmyItem showItem;

        private SpecialCard mSpecialCard;

        private GameObject mBaseHeroObj;
        private GameObject mEnermyInfoObj;
        private GameObject mSpecialCardObj;

        public ArenaEnemyArmyItemCell()
        {
        }

        public override void Init()
        {
            mBaseHeroObj = GetChild("BaseHero");
            mEnermyInfoObj = GetChild("EnemyInfo");
            mSpecialCardObj = GetChild("SpecialCard");

            // The null checks keep a second Init from creating another view and registering its
            // listeners again.
            if (showItem == null)
            {
                showItem = new BattleAreaEnemyArmyItem(gameObject);
            }

            if (mSpecialCard == null)
            {
                mSpecialCard = new SpecialCard(gameObject);
                mSpecialCard.AddEventListener(SpecialCard.SpecialCardOnClick, OnArmyClickHandler);
            }

            // The general view is only started and hooked when its backing object exists; SetData
            // and Destroy apply the same IsNull check before touching it.
            if (showItem != null && !showItem.IsNull())
            {
                showItem.OnStart();
                showItem.AddEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
            }
        }

        private void OnArmyClickHandler(BubbleEventBase bEvent)
        {
            // Uses the cell's stored data rather than the incoming event, so listeners receive the
            // same EnemyBaseInfo whichever view was clicked; data of any other type dispatches
            // nothing.
            EnemyBaseInfo info = GetData() as EnemyBaseInfo;
            if (info != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(info);

                DispatchEvent(new BubbleEvent(ARMYCLICKEVENT, store));
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // Hiding is skipped entirely unless all three groups were found, so a missing child
            // leaves the previous visibility in place.
            if(mSpecialCardObj != null && mBaseHeroObj != null && mEnermyInfoObj != null)
            {
                mSpecialCardObj.SetActive(false);
                mBaseHeroObj.SetActive(false);
                mEnermyInfoObj.SetActive(false);
            }

            EnemyBaseInfo info = value as EnemyBaseInfo;
            if (info != null)
            {
                if(info.Type == EnemyType.SOLDIER)
                {
                    mSpecialCardObj.SetActive(true);

                    EnemySoldierInfo soldierInfo = info as EnemySoldierInfo;
                    if(soldierInfo != null)
                    {
                        // Object first, then the selection flag, because SpecialCard.Open reads
                        // them back as object 0 and bool 1.
                        VarStore store = VarStore.CreateVarStore();
                        store.AddObject(info);
                        store.AddBool(Selected);

                        if(mSpecialCard != null)
                        {
                            mSpecialCard.Open(store);
                        }
                    }
                }
                else
                {
                    if (showItem != null && !showItem.IsNull())
                    {
                        mEnermyInfoObj.SetActive(true);
                        mBaseHeroObj.SetActive(true);

                        EnemyArmyInfo enemyInfo = info as EnemyArmyInfo;
                        if (enemyInfo != null)
                        {
                            VarStore store = VarStore.CreateVarStore();
                            store.AddObject(info);
                            store.AddBool(Selected);
                            showItem.OnShow(enemyInfo.EnemyGeneral, store);
                        }
                    }
                }
            }
        }

        public override void Destroy()
        {
            mBaseHeroObj = null;
            mEnermyInfoObj = null;
            mSpecialCardObj = null;

            // Each view's listener is removed before that view is destroyed, and base.Destroy runs
            // only after both children are released.
            if (showItem != null && !showItem.IsNull())
            {
                showItem.RemoveEventListener(HeroItemBase.HeroItemOnClick, OnArmyClickHandler);
                showItem.OnDestroy();
            }

            if(mSpecialCard != null)
            {
                mSpecialCard.RemoveEventListener(SpecialCard.SpecialCardOnClick, OnArmyClickHandler);
                mSpecialCard.OnDestroy();
                mSpecialCard = null;
            }

            base.Destroy();
        }
    }
}
