/*
 * Shows a scripted chat conversation in a scroll list, where each FakeChatData becomes one cell.
 * Bubble width, row count and height come from the text, and bLeft picks the side, avatar and
 * bubble sprite. SetData stores the data before SetContent and SetHeaderIcon run, since the avatar
 * path is read from the stored data. OnFrameShowContent is a per-tick callback that reveals the
 * text a prefix at a time and destroys its timer when done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Data for one chat line. The card constructor leaves heroIconPath null and nBotGap 0; the
    /// icon constructor sets nCardIndex to 0 and the bottom gap to 5 unless one is given.
    /// </summary>
    public class FakeChatData
    {
        public int nBotGap;
        public string heroIconPath;
        public string strContent;
        public bool bLeft;
        public int nCardIndex;
        public bool bFrameStyle;
        public FakeChatData(string c, bool l, int cardIndex, bool frameStyle = false)
        {
            strContent = c;
            bLeft = l;
            nCardIndex = cardIndex;
            bFrameStyle = frameStyle;
        }
        public FakeChatData(string c, bool l, string heroIcon, int botGap = 5 , bool frameStyle = false)
        {
            strContent = c;
            bLeft = l;
            nCardIndex = 0;
            bFrameStyle = frameStyle;
            heroIconPath = heroIcon;
            nBotGap = botGap;
        }
    }

    public class FakeChatCell : ScrollCellBase
    {
        private LayoutElement element;
        private CPhotoImage mPhoto;
        private CImage mHeadIcon;
        private CImage mHeadFrame;
        private float mHeadIconHeight = 82;
        private RectTransform mHeadTrans;
        private RectTransform mContentTrans;
        private ImageText mContent;
        private CImage mContextBg;
        private float mHalfWidth = 0;
        private const string contentTimer = "FakeChatContentTimer";
        private int mShowCharIndex = 0;
        private string mTimer = string.Empty;
        private FakeChatData mFakeChatData;
        #region override
        public override void Init()
        {
            element = transform.GetComponent<LayoutElement>();
            mPhoto = API.UITools.GetChild<CPhotoImage>("Head/HeadBg/HeroHead", gameObject);
            mHeadIcon = GetChild<CImage>("Head/HeadBg/Head");
            mHeadFrame = GetChild<CImage>("Head/imgHeadBg");
            mHeadTrans = GetChild<RectTransform>("Head");
            mContentTrans = GetChild<RectTransform>("Content");
            mContent = GetChild<ImageText>("Content/Text");
            mContextBg = GetChild<CImage>("Content/di");
            if(mContent != null)
            {
                mContent.FontAtlas = AtlasManager.Instance.GetFont("DefaultFont");
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            FakeChatData data = value as FakeChatData;
            mFakeChatData = data;
            SetContent(data);
            SetHeaderIcon(!data.bLeft);
        }

        protected virtual void SetContent(FakeChatData data)
        {
            if (data == null)
                return;
            int rowCount = 1; // row count
            mContent.text = data.strContent;

            // Each search starts just after the previous newline, so "a\nb\nc" gives three rows.
            int startIndex = 0;
            while (data.strContent.IndexOf("\n", startIndex) >= 0)
            {
                startIndex = data.strContent.IndexOf("\n", startIndex) + 1;
                rowCount++;
            }

            // 40 is padding around the text. Past 480 the bubble is clamped to 480 and wraps, and
            // the row count is re-estimated from width alone plus one row. For example, a
            // preferred width of 1000 gives 1040, and ceil(2.17) + 1 = 4 rows.
            float width = mContent.preferredWidth + 40;
            if (width > 480f)
            {
                rowCount = Mathf.CeilToInt(width / 480f) + 1;
                width = 480f;
                mContent.horizontalOverflow = HorizontalWrapMode.Wrap;
            }
            else
            {
                mContent.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
            // Each row is 20 high, and a quarter of the 82 avatar height is added, so one row
            // gives a bubble 40.5 high.
            float singleHeight = rowCount * 20;
            float height = 100;
            height = singleHeight + mHeadIconHeight / 4;
            // mHalfWidth must be set before SetAnchor, which reads it. A 100-wide bubble gives 515
            // - 50 - 50 = 415.
            mHalfWidth = 515 - width / 2 - 50;
            SetAnchor(!data.bLeft, height / 2f);
            mContentTrans.sizeDelta = new Vector2(width, height);

            // The cell adds half the avatar height and the bottom gap, with 100 as the floor. One
            // row with gap 5 gives 66, which is raised to 100.
            float calHeight = singleHeight + mHeadIconHeight / 2f + data.nBotGap;
            calHeight = calHeight < 100 ? 100 : calHeight;
            element.GetComponent<RectTransform>().sizeDelta = new Vector2(480, calHeight);
        }

        public override void ClearData()
        {
            // The timer is destroyed only if it exists, and the name is reset so a reused cell
            // starts without one.
            if(Helper.Timer.IsHaveTimer(mTimer))
            {
                Helper.Timer.DestroyTimer(mTimer);
            }
            mTimer = string.Empty;
            mFakeChatData = null;
            base.ClearData();
        }
        #endregion
        #region logic
        protected virtual void OnFrameShowContent(VarStore varStore)
        {
            // Index 0 holds the timer name and index 1 the full text; mShowCharIndex is the length
            // of the prefix shown so far.
            string timerName = varStore.GetString(0);
            string content = varStore.GetString(1);
            // With no text widget or no text the reveal stops at once, and the data is marked as
            // no longer frame-style.
            if (mContent == null || string.IsNullOrEmpty(content))
            {
                if (mFakeChatData != null)
                {
                    mFakeChatData.bFrameStyle = false;
                }
                Helper.Timer.DestroyTimer(timerName);
                return;
            }
            if (mShowCharIndex >= content.Length)
            {
                if (mFakeChatData != null)
                {
                    mFakeChatData.bFrameStyle = false;
                }
                // set all content
                mContent.text = content;
                Helper.Timer.DestroyTimer(timerName);
            }
            else
            {
                string curContent = content.Substring(0, mShowCharIndex);
                if(content[mShowCharIndex]=='<')// 需要判断是不是 color 标签，只适用本功能，不是通用
                {
                    // The index jumps to just past the next "r>" pair after the '<', so that
                    // stretch appears in one step. If no pair is found, only the text before '<'
                    // is shown this tick.
                    int index = mShowCharIndex;
                    for (int i = index+1; i < content.Length-1; i++)
                    {
                        if(content[i]=='r'&& content[i+1]=='>' && mShowCharIndex< i+2)
                        {
                            mShowCharIndex = i + 2;
                            curContent = content.Substring(0, mShowCharIndex);
                            break;
                        }
                    }
                }
                mContent.text = curContent;
                mShowCharIndex++;
            }
        }
        #endregion
        #region set base data
        protected virtual void SetHeaderIcon(bool isRight)
        {
            // A left-side line shows the hero photo from heroIconPath in a 93-wide soldier frame.
            // A right-side line shows the role's portrait and head frame from API.Role at 130.
            if (!isRight)
            {
                mPhoto.gameObject.SetActive(true);
                mHeadIcon.gameObject.SetActive(false);
                 mPhoto.SetTexture(mFakeChatData.heroIconPath);
                API.UITools.SetSoldierHeadFrame(mHeadFrame);
                mHeadFrame.rectTransform.sizeDelta = new Vector2(93, 93);
            }
            else
            {
                mPhoto.gameObject.SetActive(false);
                mHeadIcon.gameObject.SetActive(true);
                API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame, 170);
                API.UITools.SetPortrait(mHeadIcon, API.Role.RoleIconID);
                mHeadFrame.rectTransform.sizeDelta = new Vector2(130, 130);
            }
        }

        protected virtual void SetAnchor(bool self, float height)
        {
            mHeadTrans.anchorMax = new Vector2(0.5f, 1f);
            mHeadTrans.anchorMin = new Vector2(0.5f, 1f);
            mContentTrans.anchorMax = new Vector2(0.5f, 1f);
            mContentTrans.anchorMin = new Vector2(0.5f, 1f);
            if (self)
            {
                // Both transforms are anchored top-centre, so x is an offset from the centre. Own
                // lines put the bubble at mHalfWidth; other lines put it at 330 - mHalfWidth, e.g.
                // -85 for a 100-wide bubble.
                mHeadTrans.anchoredPosition = new Vector2(515f, -50f);
                mContentTrans.anchoredPosition3D = new Vector3(mHalfWidth, -height);
                mContextBg.ChangeSprite("lt_qp_y");
            }
            else
            {
                mHeadTrans.anchoredPosition = new Vector2(-185f, -50f);
                mContentTrans.anchoredPosition = new Vector2(-mHalfWidth + 330, -height);
                mContextBg.ChangeSprite("lt_qp_z");
            }
        }
        #endregion
        public override void Destroy()
        {
            if (Helper.Timer.IsHaveTimer(mTimer))
            {
                Helper.Timer.DestroyTimer(mTimer);
            }
            mTimer = string.Empty;
            base.Destroy();
        }
    }
}
