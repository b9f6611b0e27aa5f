/*
 * Fills a soldier card with an enemy's picture, credit cost and soldier count, and reports clicks
 * on its frame. OnStart has to run first, since it resolves the child widgets under the
 * SpecialCard path and hooks the frame button. Open then reads the enemy data and the selection
 * flag from the store. OnDestroy removes the listener and drops the widget references before the
 * base teardown.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class SpecialCard : ISubUI
    {
        /// <summary>
        /// Event id raised on a frame click; the enemy army cell listens for it.
        /// </summary>
        public const int SpecialCardOnClick = 20001;

        private CButton mImgFrame;
        private CImage mImgCard;
        private CText mCardDesTxt;
        private CText mCostTxt;
        private GameObject mSelectedState;

        /// <summary>
        /// Kept from the last Open, and set to null when the store's first object is not an
        /// EnemySoldierInfo.
        /// </summary>
        private EnemySoldierInfo mEnemySoldierInfo;

        public SpecialCard(GameObject obj)
            : base(obj)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mImgFrame = GetChild<CButton>("SpecialCard/imgFrame");
            if (mImgFrame != null)
            {
                mImgFrame.onClick.AddListener(OnImgFrameClick);
            }

            mImgCard = GetChild<CImage>("SpecialCard/imgCard");
            mCardDesTxt = GetChild<CText>("SpecialCard/txtCardDes");
            mCostTxt = GetChild<CText>("SpecialCard/txtCost");

            mSelectedState = GetChild("SelectedState");
        }

        public override void Open(VarStore store)
        {
            base.Open(store);

            if(store != null)
            {
                // Expects the soldier data at object slot 0 and the selection flag at bool slot 1,
                // the order in which the enemy cell writes them; if the cast fails, the widgets
                // keep their earlier content.
                mEnemySoldierInfo = store.GetObject(0) as EnemySoldierInfo;
                bool bSelected = store.GetBool(1);

                if(mEnemySoldierInfo != null)
                {
                    if(mSelectedState != null)
                    {
                        mSelectedState.gameObject.SetActive(bSelected);
                    }

                    if(mImgCard != null)
                    {
                        // The sprite comes from the picture id in the soldier's card info.
                        mImgCard.ChangeSprite(mEnemySoldierInfo.CardInfo.strPicID);
                    }

                    if(mCostTxt !=  null)
                    {
                        mCostTxt.text = API.Text.GetUIString("UI_BattleArena_24", mEnemySoldierInfo.NeedCredits);
                    }

                    if(mCardDesTxt != null)
                    {
                        mCardDesTxt.text = API.Text.GetUIString("UI_BattleArena_23", mEnemySoldierInfo.SoldierNum);
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if (mImgFrame != null)
            {
                mImgFrame.onClick.RemoveListener(OnImgFrameClick);
                mImgFrame = null;
            }

            mImgCard = null;

            mCardDesTxt = null;

            mCostTxt = null;

            mSelectedState = null;

            base.OnDestroy();
        }

        private void OnImgFrameClick()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mEnemySoldierInfo);

            // The event carries no data; the enemy cell that listens for it builds its own payload
            // from its stored data.
            BubbleEvent be = new BubbleEvent(SpecialCardOnClick, null);
            DispatchEvent(be);
        }
    }
}
