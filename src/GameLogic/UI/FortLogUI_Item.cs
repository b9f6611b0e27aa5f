/*
 * Two nested scroll cells for the fort log. Each AllianceLogLoopScrollItem shows one day's label
 * and holds its own inner LoopScrollRect, whose AllianceLogDescLoopScrollItem cells show that
 * day's lines. The outer cell resizes itself and its inner list to fit the number of lines, so the
 * outer list holds rows of differing height.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 每日记录item
    /// </summary>
    public class AllianceLogLoopScrollItem : ScrollCellBase
    {
        private CText mTextDayTime = null;

        private LoopScrollRect mRect = null;
        
        private UnityEngine.UI.LayoutElement mElement;

        private RectTransform rect;
        public AllianceLogLoopScrollItem() : base()
        {            
        }

        /// <summary>
        /// Requires the "bg" and "DataScroll" children and a LayoutElement on the cell; SetData
        /// uses rect and mElement without null checks.
        /// </summary>
        public override void Init()
        {
		    rect = GetChild<RectTransform>("bg");
            mElement =  this.GetComponent<UnityEngine.UI.LayoutElement>();
			mTextDayTime = GetChild<CText>("time");
            mRect = GetChild<LoopScrollRect>("DataScroll");

            mRect.SetCellClass<AllianceLogDescLoopScrollItem>();
            mRect.SelectedIndex = 0;
        }

        public override void Destroy()
        {

            mTextDayTime = null;

            mRect.ClearCells(false);
            mRect = null;

            base.Destroy();
        }


        /// <summary>
        /// A value that is not an AllianceLogData logs an error and leaves the row as it was.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);

            var logData = value as AllianceLogData;

            if (logData == null)
            {
                LogHelper.LogError("AllianceLogData is NULL");
                return;
            }

            if (mTextDayTime != null)
            {
                mTextDayTime.text = logData.strLogTime;
            }
            //山寨记录 = 50 每天;
            if (mRect != null)
            {
                // Height is 50 plus 100 per line; 3 lines give 350, and the cell's own
                // RectTransform gets 10 more, 360. Width is fixed at 1200. The inner list, the
                // "bg" child and the LayoutElement's preferred height all receive the same height.
                int nodeHeight = 50 + logData.LoginfoList.Count * 100;

                mRect.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(1200, nodeHeight);
                rect.sizeDelta = new Vector2(1200, nodeHeight);
                mElement.preferredHeight = nodeHeight;
                mRect.SetObjectsToFill(new System.Collections.ArrayList(logData.LoginfoList));
                mRect.RefreshCells();
                RectTransform tsf = transform.GetComponent<RectTransform>();
                if (tsf != null)
                {
                    tsf.sizeDelta = new Vector2(rect.sizeDelta.x, nodeHeight +10);
                }
            }
      
        }

    }

    public class AllianceLogDescLoopScrollItem : ScrollCellBase
    {
        private UnityEngine.UI.Extends.CText mTextTime = null;
        private UnityEngine.UI.Extends.CImage mImageType = null;
        private UnityEngine.UI.Extends.CText mTextDesc = null;

        public AllianceLogDescLoopScrollItem() : base()
        {
        }

        public override void Init()
        {

            mTextTime = GetChild<CText>("time");
            mTextDesc = GetChild<CText>("desc");
            mImageType = GetChild<CImage>("type");
        }

        public override void Destroy()
        {
            mTextTime = null;
            base.Destroy();
        }

        /// <summary>
        /// A value that is not an AllianceLogInfoData logs an error and leaves the texts unchanged;
        /// otherwise only the time and description texts are set.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);

            var logData = value as AllianceLogInfoData;

            if (logData == null)
            {
                LogHelper.LogError("AllianceLogInfoData is NULL");
                return;
            }

            if (mTextTime != null)
            {
                mTextTime.text = logData.strTime;
            }

            if (mTextDesc != null)
            {
                mTextDesc.text = logData.strDesc;
            }
        }


    }
}
