/*
 * Displays one lord buff as a cell in a scrolling list. Init caches the name, description and
 * title texts, and SetData must run after it to fill them from a LordBuffInfo. SetData also shows
 * a category heading when showTitle is set. It derives the cell height from the description's
 * preferred height and writes it to both the RectTransform and the LayoutElement so the list lays
 * the cell out at that size.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class LordBuffCell : UnityEngine.UI.Extends.ScrollCellBase
    {
        CText mlbBuffName;
        CText mlbBuffDes;
        CText mbuffTitle;
        public LordBuffCell()
            : base()
        { }

        public override void Init()
        {
            mlbBuffName = this.GetChild<CText>("buffName");
            mlbBuffDes = this.GetChild<CText>("buffDetail");
            mbuffTitle = this.GetChild<CText>("TilePart/Tile");
        }

        public override void Destroy()
        {
            mlbBuffName = null;
            mlbBuffDes = null;
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // Stays zero when the value is not a LordBuffInfo, so such a cell collapses to zero
            // height.
            float cellSizeY = 0f;

            LordBuffInfo info = value as LordBuffInfo;
            if(info != null)
            {
                mlbBuffName.text = API.Text.GetBuffString(info.bufferInfo.Name);
                mlbBuffDes.text = API.Text.GetBuffString(info.bufferInfo.BuffDes);
                if (info.showTitle)
                {
                    PlayerInfoHelper.BuffType bufftype = (PlayerInfoHelper.BuffType)info.bufferInfo.BuffType;
                    // Buff types other than these three leave the title text as it was.
                    switch (bufftype)
                    {
                        case PlayerInfoHelper.BuffType.Assist:
                            mbuffTitle.text = API.Text.GetUIString("BuffType_Name3");
                            break;
                        case PlayerInfoHelper.BuffType.Economy:
                            mbuffTitle.text = API.Text.GetUIString("BuffType_Name2");
                            break;
                        case PlayerInfoHelper.BuffType.Fight:
                            mbuffTitle.text = API.Text.GetUIString("BuffType_Name1");
                            break;
                    }

                    mbuffTitle.transform.parent.gameObject.SetActive(true);
                    mlbBuffName.rectTransform.anchoredPosition = new Vector3(0f, -53f);
                    mlbBuffDes.rectTransform.anchoredPosition = new Vector3(0f, -89f);
                    // With the title strip shown, the name moves down from -15 to -53 and 39 is
                    // added for the strip; a description of preferred height 40 gives 40 + 52 + 39
                    // = 131.
                    cellSizeY = mlbBuffDes.preferredHeight + 52f + 39f;
                }
                else
                {
                    mbuffTitle.transform.parent.gameObject.SetActive(false);
                    mlbBuffName.rectTransform.anchoredPosition = new Vector3(0f, -15f);
                    mlbBuffDes.rectTransform.anchoredPosition = new Vector3(0f, -51f);
                    // The 52 covers the name area above the description, which starts at -51; a
                    // description of height 40 gives 92.
                    cellSizeY = mlbBuffDes.preferredHeight + 52f;
                }
            }
            else
            {
                LogHelper.LogWarning("SetData()  grid data is null!!!");
            }
            // Runs for null data as well, applying the zero height.
            RectTransform rect = this.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, cellSizeY);
            LayoutElement layout = this.GetComponent<LayoutElement>();
            layout.preferredHeight = cellSizeY;
        }
    }
}
