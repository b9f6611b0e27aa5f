/*
 * Shows one mail channel as a cell in a scrolling list and reports clicks on it. Init finds the
 * button and three text children and subscribes the click handler, so it must run before SetData
 * can fill the labels. SetData picks one of two layouts from the cell data. A click bubbles an
 * ITEM_CLICK event carrying the data object, and Destroy removes the click subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class MailChannelCellItem : ScrollCellBase
    {
        CButton mBtn;
        CText mBotAreaNameTxt;
        CText mTopLableTxt;
        CText mLableTxt;
        /// <summary>
        /// Event id sent by OnCellClick. Listeners further up compare against this value.
        /// </summary>
        public const int ITEM_CLICK = 2001;

        MailChannelCellData mCellData;

        public MailChannelCellItem()
                    :base()
        {

        }

        public override void Init()
        {
            mBtn = GetChild<CButton>("Button");

            // A missing Button child is tolerated: the cell still shows text but never sends
            // clicks.
            if (mBtn != null)
                mBtn.onClick.AddListener(OnCellClick);

            mBotAreaNameTxt = GetChild<CText>("BotAreaName");
            mTopLableTxt = GetChild<CText>("TopLabel");
            mLableTxt = GetChild<CText>("Label");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // A value of another type leaves the labels as they were, although base.SetData has
            // already stored it.
            mCellData = value as MailChannelCellData;

            if (mCellData == null)
                return;

            // Without an area name, only the single label shows the type name and the other two
            // are cleared. With one, the type name moves to the top label and the area name goes
            // below, and the single label is cleared. Clearing the unused labels matters because
            // cells can be refilled with different data.
            if(String.IsNullOrEmpty(mCellData.strAreaName))
            {
                if (mLableTxt != null)
                {
                    mLableTxt.text = mCellData.strTypeName;
                }
                if (mTopLableTxt != null)
                {
                    mTopLableTxt.text = string.Empty;
                }
                if(mBotAreaNameTxt != null)
                {
                    mBotAreaNameTxt.text = string.Empty;
                }
            }
            else
            {
                if (mLableTxt != null)
                {
                    mLableTxt.text = string.Empty;
                }
                if (mTopLableTxt != null)
                {
                    mTopLableTxt.text = mCellData.strTypeName;
                }
                if (mBotAreaNameTxt != null)
                {
                    mBotAreaNameTxt.text = mCellData.strAreaName;
                }
            }
        }

        public override void Destroy()
        {
            if (mBtn != null)
            {
                // Removed before the reference is dropped, so a destroyed cell no longer reacts to
                // clicks.
                mBtn.onClick.RemoveListener(OnCellClick);
                mBtn = null;
            }
            base.Destroy();
        }

        void OnCellClick()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Sends m_data as stored by the base class, which is the raw value from the last
            // SetData call, even if it was not a MailChannelCellData.
            varStore.AddObject(m_data);
            BubbleEvent eventData = new BubbleEvent(ITEM_CLICK, varStore);
            DispatchEvent(eventData);
        }

    }
}
