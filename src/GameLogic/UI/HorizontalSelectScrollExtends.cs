/*
 * Holds the data and the cell for the dialog's choice list. CDialogContent_SubBase builds one
 * ChatChosenScrollCellData per option. Each cell shows the localized text, takes the given size
 * and enables its button by node state. On click it dispatches ON_CLICK_ITEM carrying its data.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;

namespace Civilization.GameLogic.UI
{
    public class ChatChosenScrollCellData
    {
        public string Content;
        /// <summary>
        /// Holds the option's value, not its position in the list.
        /// </summary>
        public int Index;
        public Vector2 rectTransSize;
        public CDialogNode.CDialogNodeState State;
    }
    public class ChatChosenScrollCell : ScrollCellBase
    {
        /// <summary>
        /// Event id that CDialogContent_SubBase listens for on its choice list.
        /// </summary>
        public const int ON_CLICK_ITEM = 1277;
        
        CText mTxt;
        CButton mBtn;
        RectTransform mRectTrans;
        ChatChosenScrollCellData mData;
        public ChatChosenScrollCell() : base()
        {
        }

        /// <summary>
        /// The button listener is added only here, not in SetData, so setting new data does not
        /// stack listeners.
        /// </summary>
        public override void Init()
        {
            mTxt = GetChild<CText>("CText");
            mBtn = GetChild<CButton>("Button");
            mBtn.onClick.AddListener(OnClickHandler);
            mRectTrans = GetComponent<RectTransform>();
        }


        public override void SetData(object value)
        {
            base.SetData(value);
            mData = value as ChatChosenScrollCellData;
            if (mData != null)
            {
                if (mTxt != null)
                {
                    mTxt.text = API.Text.GetStringPlus(mData.Content);
                }
                if (mRectTrans != null)
                {
                    mRectTrans.sizeDelta = mData.rectTransSize;
                }
                // Stop and Wait make the choice unclickable; every other state enables it.
                switch (mData.State)
                {
                    case CDialogNode.CDialogNodeState.Stop:
                    case CDialogNode.CDialogNodeState.Wait:
                        if (mBtn != null)
                        {
                            mBtn.interactable = false;
                        }
                        break;
                    default:
                        if (mBtn != null)
                        {
                            mBtn.interactable = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The data goes in slot 0 of the VarStore; a cell without data dispatches nothing.
        /// </summary>
        private void OnClickHandler()
        {
            if (mData == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mData);
            DispatchEvent(new UIEvent(ON_CLICK_ITEM, varStore));
        }

        /// <summary>
        /// Removing the button's listeners stops the cell from dispatching once it is destroyed.
        /// </summary>
        public override void Destroy()
        {
            if (mBtn != null)
            {
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }            
            base.Destroy();
        }
    }
}
