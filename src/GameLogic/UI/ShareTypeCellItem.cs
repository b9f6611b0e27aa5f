/*
 * Draws one row of the share target list and reports taps on it. SetData picks between a single
 * centered label and a two-line top and bottom layout, depending on whether the row has an area
 * name. A tap dispatches ITEM_CLICK carrying the row's data, which SharePosSubPanel reads back as
 * ShareTypeCellData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Chat;

namespace Civilization.GameLogic.UI
{
    public class ShareTypeCellItem : ScrollCellBase
    {
        private CButton mBtn;
        private CText mBotAreaNameTxt;
        private CText mTopLableTxt;
        private CText mLableTxt;

        public const int ITEM_CLICK = 2001;
        private ShareTypeCellData mCellData;

        public override void Init()
        {
            mBtn = GetChild<CButton>("Button");
            if (mBtn != null)
            {
                mBtn.onClick.AddListener(OnCellClick);
            }
            mBotAreaNameTxt = GetChild<CText>("BotAreaName");
            mTopLableTxt = GetChild<CText>("TopLabel");
            mLableTxt = GetChild<CText>("Label");
        }
        /// <summary>
        /// Cells in the looping list are reused for different rows, so each branch blanks the
        /// labels it does not use to clear text left by an earlier row. With no area name the type
        /// name goes in the center label; otherwise it goes in the top label and the area name in
        /// the bottom one.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mCellData = value as ShareTypeCellData;
            if (mCellData == null)
            {
                // Non-ShareTypeCellData values leave the labels as they were.
                return;
            }
            if (string.IsNullOrEmpty(mCellData.strAreaName))
            {
                if (mLableTxt != null)
                {
                    mLableTxt.text = mCellData.strTypeName;
                }

                if (mTopLableTxt != null)
                {
                    mTopLableTxt.text = string.Empty;
                }

                if (mBotAreaNameTxt != null)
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
                mBtn.onClick.RemoveListener(OnCellClick);
                mBtn = null;
            }
            base.Destroy();
        }
        /// <summary>
        /// Wraps the cell's data object in slot 0 of a new VarStore, which the panel's handler
        /// reads to find the chosen channel.
        /// </summary>
        private void OnCellClick()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(m_data);
            UIEvent evt = new UIEvent(ITEM_CLICK, vs);
            DispatchEvent(evt);
        }
    }
}
