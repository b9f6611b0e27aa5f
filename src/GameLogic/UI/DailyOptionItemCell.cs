/*
 * Shows one answer option in a scroll list as a letter label plus task text, and dispatches its
 * option id when the button is pressed. Init caches the button and both texts and hooks the click.
 * SetData stores the option id and fills both texts, and Destroy unhooks the listener and drops
 * the references.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Var;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class DailyOptionItemCellData
    {
        public DailyOptionItemCellData(int index ,int optionid, string content)
        {
            this.Index = index;
            this.OptionID = optionid;
            this.Content = content;
        }

        public int Index { get; private set; }

        public int OptionID
        {
            get;
            private set;
        }
        public string Content
        {
            get;
            private set;
        }
    }

    public class DailyOptionItemCell : ScrollCellBase
    {
        /// <summary>
        /// Same id as DailyAffairsItem.DailyOptionItemClick, so both cell types report through one
        /// event.
        /// </summary>
        public const int DailyOptionItemClick = 10001;
        CButton mButton;
        CText mContent;
        CText mOptionText;

        /// <summary>
        /// Stays -1 until SetData runs, so a click before that dispatches -1.
        /// </summary>
        private int mOptionID = -1;

        /// <summary>
        /// Letters for indexes 0 to 6.
        /// </summary>
        private List<string> list = new List<string>() {"A", "B", "C", "D", "E", "F", "G"};

        public override void Init()
        {
            mButton = GetChild<CButton>("Button");
            mButton.onClick.AddListener(OnItemClickHanlder);
            mContent = GetChild<CText>("CText");
            mOptionText = GetChild<CText>(" option");
        }

        /// <summary>
        /// Unlike DailyAffairsItem, this handler has no condition: every press dispatches the
        /// stored id.
        /// </summary>
        void OnItemClickHanlder()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(mOptionID);
            DispatchEvent(new UIEvent(DailyOptionItemClick, store));
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            DailyOptionItemCellData data = value as DailyOptionItemCellData;
            if (data != null)
            {
                // Indexes outside the list fall back to the number itself. For example, Index 2
                // shows "C", while 7 or -1 show "7" or "-1".
                if (data.Index < 0 || data.Index >= list.Count)
                {
                    mOptionText.text = data.Index.ToString();
                }
                else
                {
                    mOptionText.text = list[data.Index];
                }               
                    
                mOptionID = data.OptionID;
                // The content string goes through API.Text.GetTaskString before it is displayed.
                mContent.text = API.Text.GetTaskString(data.Content);
            }
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnItemClickHanlder);
                mButton = null;
            }

            if (mContent != null)
            {
                mContent = null;
            }

            if (mOptionText != null)
            {
                mOptionText = null;
            }


            base.Destroy();
        }
    }
}
