/*
 * Renders one list entry with a portrait, a name and a text bubble, and turns a click on the
 * bubble into a UI event. A caller builds a DailyAffairsItemData and passes it to SetData. Init
 * must run first because it caches the child references that every other method uses. SetData
 * picks the bubble sprite and sizes the bubble from the text's preferred width. It then computes
 * HalfWidth, which SetAnchor reads to place the head, name and bubble on the right for Self
 * entries or on the left otherwise. OnClickItem reads the data back through GetData, and Destroy
 * unhooks the click listener.
 */
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Core.Event;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-entry values that are set only by the constructor, since every setter is private; bg is
/// optional and defaults to an empty string.
/// </summary>
public class DailyAffairsItemData
{
    public DailyAffairsItemData(int optionID, bool self, int headId, string name, string context, bool first, bool select, bool history, string bg = "" )
    {
        this.OptionID = optionID;
        this.Self = self;
        this.HeadId = headId;
        this.Name = name;
        this.Context = context;
        this.IsFirst = first;
        this.bSelect = select;
        this.bHistory = history;
        this.BackGround = bg;

    }

    public int OptionID
    {
        get;
        private set;
    }
    public bool Self
    {
        get;
        private set;
    }
    public int HeadId
    {
        get;
        private set;
    }
    public string Name
    {
        get;
        private set;
    }
    public string Context
    {
        get;
        private set;
    }
    public bool IsFirst
    {
        get;
        private set;
    }
    public bool bSelect
    {
        get;
        private set;
    }
    public bool bHistory
    {
        get;
        private set;
    }

    public string BackGround { get; private set; }

}

namespace Civilization.GameLogic.UI
{
    public class DailyAffairsItem : ScrollCellBase
    {
        /// <summary>
        /// Same value as DailyOptionItemCell.DailyOptionItemClick, so a listener receives clicks
        /// from both cell types under one id.
        /// </summary>
        public const int DailyOptionItemClick = 10001;  
        RectTransform HeadRectTrans;
        RectTransform HeadBGRectTrans;
        CText NameTxt;
        CImage HeadIcon;
        CText ContextTxt;
        RectTransform BackRect;
        CImage mDiImage;
        RectTransform mContentTrans;
        private LayoutElement element;

        private CButton mSelectBtn;

        /// <summary>
        /// Portrait height used in sizing: a quarter of it is added to the bubble height, and half
        /// of it to the height of a non-Self row.
        /// </summary>
        float HeadIocnHeight = 82;

        public float HalfWidth;

        /// <summary>
        /// Children are looked up by path under this cell. The single "Content/di" object supplies
        /// the bubble's rect, its image and its button.
        /// </summary>
        public override void Init()
        {
            HeadRectTrans = GetChild<RectTransform>("Head");
            HeadBGRectTrans = GetChild<RectTransform>("Head/HeadBg");
            NameTxt = GetChild<CText>("Head/Name");
            HeadIcon = GetChild<CImage>("Head/HeadBg/Head");
            ContextTxt = GetChild<CText>("Content/Text");
            BackRect = GetChild<RectTransform>("Content/di");
            mDiImage = GetChild<CImage>("Content/di");

            mSelectBtn = GetChild<CButton>("Content/di");
            mSelectBtn.onClick.AddListener(OnClickItem);
            mContentTrans = GetChild<RectTransform>("Content");
            element = this.transform.GetComponent<LayoutElement>();
        }

        void OnClickItem()
        {
            // GetData returns what base.SetData stored; if it is null or of another type, the
            // click does nothing.
            DailyAffairsItemData itemdata = GetData() as DailyAffairsItemData;
            if (itemdata != null)
            {
                // Only Self entries that are neither history nor already selected dispatch the
                // event.
                if (itemdata.Self && !itemdata.bHistory && !itemdata.bSelect)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(itemdata.OptionID);
                    DispatchEvent(new UIEvent(DailyOptionItemClick, store));
                }
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            DailyAffairsItemData itemdata = value as DailyAffairsItemData;
            if (itemdata != null)
            {
                NameTxt.text = API.Text.GetNameString(itemdata.Name);

                ContextTxt.text = API.Text.GetTaskString(itemdata.Context);

                // Each of the three cases gets its own sprite: Self history, Self current, and
                // non-Self.
                if (itemdata.Self)
                {
                    if (itemdata.bHistory)
                    {
                        mDiImage.ChangeSprite("lt_qp_y");
                    }
                    else
                    {
                        mDiImage.ChangeSprite("lt2_qp_y");
                    }
                }
                else
                {
                    mDiImage.ChangeSprite("lt_qp_z");
                }


                int line = 1;

                // Adds 40 px of padding. Example: preferredWidth 1000 gives 1040, which exceeds
                // 700, so line = RoundToInt(1.486) + 2 = 3 and the width is clamped to 700 with
                // wrapping on; preferredWidth 300 gives 340 and a single line with no wrap.
                float textWidth = ContextTxt.preferredWidth + 40;
                if (textWidth > 700)
                {
                    line = Mathf.RoundToInt(textWidth / 700) + 2;
                    textWidth = 700;
                    ContextTxt.horizontalOverflow = HorizontalWrapMode.Wrap;
                }
                else
                {
                    line = 1;
                    ContextTxt.horizontalOverflow = HorizontalWrapMode.Overflow;
                }
                // 20 px per line, so 3 lines give 60.
                float textHeight = line * 20;
                const float aa = 100;
                float contentHeight = aa;
                // Continuing the example, CeilToInt(60 + 82/4) = CeilToInt(80.5) = 81.
                contentHeight = Mathf.CeilToInt(textHeight + HeadIocnHeight / 4);
                

                // Must be set before SetAnchor, which reads it. Width 700 gives 422 - 350 - 80 =
                // -8; width 340 gives 172.
                HalfWidth = 422 - (textWidth / 2) - 80;
                //根据self设置head的位置
                SetAnchor(itemdata, Mathf.CeilToInt(contentHeight / 2) + 30);

                mContentTrans.sizeDelta = new Vector2(textWidth, contentHeight);

                // Row height. The 3-line example gives 110 for a Self entry and 151 for other
                // entries.
                float height = textHeight + 50;
                if (!itemdata.Self)
                {
                    height += HeadIocnHeight / 2;
                } 
                   
                // The row's RectTransform is taken from the LayoutElement's object and its width
                // is fixed at 700.
                this.element.GetComponent<RectTransform>().sizeDelta = new Vector2(700, height);

                // The portrait and name show only for Self entries, and a portrait is requested
                // only for those.
                if (HeadBGRectTrans != null)
                {
                    HeadBGRectTrans.gameObject.SetActive(itemdata.Self);

                    if (itemdata.Self)
                        API.UITools.SetPortrait(HeadIcon, itemdata.HeadId);
                }

                if (NameTxt != null)
                {
                    NameTxt.gameObject.SetActive(itemdata.Self);
                }

            }
        }

        /// <summary>
        /// Anchors the head, name and bubble to the row's top centre, so the x offsets are measured
        /// from the middle of the row and the y offsets downward from its top.
        /// </summary>
        void SetAnchor(DailyAffairsItemData itemData, float height)
        {
            HeadRectTrans.anchorMin = new Vector2(0.5f, 1);
            HeadRectTrans.anchorMax = new Vector2(0.5f, 1);
            HeadRectTrans.sizeDelta = new Vector2(100, 100);
            // content 的宽度不为确定值
            RectTransform nameTr = NameTxt.GetComponent<RectTransform>();
            nameTr.anchorMax = new Vector2(0.5f, 1);
            nameTr.anchorMin = new Vector2(0.5f, 1);

            mContentTrans.anchorMax = new Vector2(0.5f, 1);
            mContentTrans.anchorMin = new Vector2(0.5f, 1);

            if (itemData.Self)
            {
                HeadRectTrans.anchoredPosition3D = new Vector3(400, -50, 0);
                // For Self entries the head shows only on the first entry; for other entries it
                // always shows.
                HeadRectTrans.gameObject.SetActive(itemData.IsFirst);

                mContentTrans.anchoredPosition3D = new Vector3(HalfWidth, -height);

                NameTxt.alignment = TextAnchor.UpperRight;
                nameTr.anchoredPosition = new Vector2(-123, -20);
            }
            else
            {
                HeadRectTrans.anchoredPosition3D = new Vector3(-400, -50, 0);
                HeadRectTrans.gameObject.SetActive(true);

                // Mirrors the Self layout by negating HalfWidth, putting the bubble left of
                // centre.
                mContentTrans.anchoredPosition = new Vector2(-HalfWidth, -height);

                NameTxt.alignment = TextAnchor.UpperLeft;
                nameTr.anchoredPosition = new Vector2(123, -20);
            }    
        }

        /// <summary>
        /// Removing the listener before base.Destroy keeps a click from reaching a destroyed cell.
        /// </summary>
        public override void Destroy()
        {
            if (mSelectBtn != null)
            {
                mSelectBtn.onClick.RemoveListener(OnClickItem);
                mSelectBtn = null;
            }
            base.Destroy();
        }

    }
}
