/*
 * Builds the picker's list from a comma-separated config string each time a tab is shown, and
 * passes cell taps upward unchanged. OnStart hooks up the scroll, the tabs and the close button,
 * then hides the sub-panel. Open shows it and always starts at tab 0. ShowTab rebuilds the
 * EmojiCellData list for the chosen tab. EmojiCell draws its sprite from the named atlas and
 * bubbles EMOJI_CLICK, which the sub-panel sends on as it is.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The emoji picker under a chat or mail input. Its emoji are named in the game config:
    /// "ChatEmoji" lists the emoji that go into the text (atlas EmojiAtlas), "ChatBigEmoji1" and
    /// "ChatBigEmoji2" the big emoji that are sent on their own (atlases EmojiBigAtlas1 and
    /// EmojiBigAtlas2), each as a comma-separated list of sprite names. Picking one bubbles
    /// EMOJI_CLICK with its EmojiCellData.
    /// </summary>
    public class EmojiSubPanel : ISubUI
    {
        /// <summary>
        /// The cell raises this id and the sub-panel sends the same event on, so listeners above
        /// see this id.
        /// </summary>
        public const int EMOJI_CLICK = 10001;
        /// <summary>
        /// Every EmojiCellData is tagged with FLAG_NORMAL or FLAG_BIG; the click's listener reads
        /// the tag from the data.
        /// </summary>
        public const int FLAG_NORMAL = 3;
        public const int FLAG_BIG = 4;

        private LoopScrollRect mEmojiScroll;
        private CToggleGroup mTabGroup;
        private Button mCloseBtn;

        public EmojiSubPanel(GameObject go, bool enableFadeIn) : base(go, 0, enableFadeIn)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            // Without a root object nothing is looked up, and every later method checks its fields
            // for null.
            if (mGo == null)
            {
                return;
            }
            mEmojiScroll = API.UITools.GetChild<LoopScrollRect>("EmojiScroll", mGo);
            if (mEmojiScroll != null)
            {
                mEmojiScroll.SetCellClass<EmojiCell>();
                mEmojiScroll.AddEventListener(EMOJI_CLICK, OnClickEmoji);
            }
            mTabGroup = API.UITools.GetChild<CToggleGroup>("Tabs", mGo);
            if (mTabGroup != null)
            {
                mTabGroup.OnNotifyToggleOnEvent.AddListener(OnSelectTab);
            }
            mCloseBtn = API.UITools.GetChild<Button>("CloseBtn", mGo);
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(Close);
            }
            // The list stays closed until the emoji button opens it.
            Active = false;
        }

        public void Open()
        {
            // The sub-panel opens with no store, and its list is reloaded at tab 0 each time.
            Open(null);
            ShowTab(0);
        }

        /// <summary>
        /// Tab 0 holds the emoji for the text, tabs 1 and 2 the two sets of big emoji.
        /// </summary>
        private void ShowTab(int tab)
        {
            if (mEmojiScroll == null)
            {
                return;
            }
            List<EmojiCellData> list = new List<EmojiCellData>();
            // Any index other than 1 or 2, including 0, falls through to the emoji used in text.
            switch (tab)
            {
                case 1:
                    AddEmoji(list, "ChatBigEmoji1", "EmojiBigAtlas1", FLAG_BIG);
                    break;
                case 2:
                    AddEmoji(list, "ChatBigEmoji2", "EmojiBigAtlas2", FLAG_BIG);
                    break;
                default:
                    AddEmoji(list, "ChatEmoji", "EmojiAtlas", FLAG_NORMAL);
                    break;
            }
            // The old cells are cleared before the new list fills the scroll.
            mEmojiScroll.ClearCells();
            mEmojiScroll.SetObjectsToFill(new ArrayList(list));
            mEmojiScroll.RefillCells();
        }

        private static void AddEmoji(List<EmojiCellData> list, string configKey, string atlasName, int flag)
        {
            string names = API.Text.GetGameConfigString(configKey);
            // A missing or empty config entry adds nothing, so that tab shows an empty list.
            if (string.IsNullOrEmpty(names))
            {
                return;
            }
            // For example, "smile, cry,,wink " gives "smile", "cry" and "wink": each entry is
            // trimmed and empty entries are skipped.
            string[] arr = names.Split(',');
            for (int i = 0; i < arr.Length; i++)
            {
                string name = arr[i].Trim();
                if (name.Length > 0)
                {
                    list.Add(new EmojiCellData { Flag = flag, Emoji = name, AtlasName = atlasName });
                }
            }
        }

        private void OnSelectTab(CToggle toggle)
        {
            // Only a toggle that is turned on reloads the list, so a toggle being switched off
            // does nothing.
            if (toggle != null && toggle.isOn)
            {
                ShowTab(toggle.ToggleIndex);
            }
        }

        private void OnClickEmoji(BubbleEventBase bEvent)
        {
            // The event goes on unchanged, with the chosen EmojiCellData at position 0 of its
            // store.
            DispatchEvent(bEvent);
        }

        public override void OnDestroy()
        {
            if (mEmojiScroll != null)
            {
                mEmojiScroll.ClearCells();
                mEmojiScroll.RemoveEventListener(EMOJI_CLICK, OnClickEmoji);
                mEmojiScroll = null;
            }
            if (mTabGroup != null)
            {
                mTabGroup.OnNotifyToggleOnEvent.RemoveListener(OnSelectTab);
                mTabGroup = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(Close);
                mCloseBtn = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// One emoji of the picker, its sprite from its atlas.
        /// </summary>
        public class EmojiCell : ScrollCellBase
        {
            private Button mButton;
            private CImage mIcon;

            public override void Init()
            {
                // The button is on the cell's own object; the icon is a child.
                mButton = GetComponent<Button>();
                mIcon = GetChild<CImage>("Icon");
                if (mButton != null)
                {
                    mButton.onClick.AddListener(OnClick);
                }
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                EmojiCellData data = value as EmojiCellData;
                if (data != null && mIcon != null)
                {
                    ImageAtlas atlas = AtlasManager.Instance.GetAtlas(data.AtlasName);
                    // If the atlas is not found the sprite is not set, so a reused cell keeps its
                    // previous sprite.
                    if (atlas != null)
                    {
                        mIcon.sprite = atlas.GetSprite(data.Emoji);
                    }
                }
            }

            private void OnClick()
            {
                VarStore varStore = VarStore.CreateVarStore();
                // The data is the EmojiCellData last passed to SetData.
                varStore.AddObject(GetData());
                DispatchEvent(new BubbleEvent(EMOJI_CLICK, varStore));
            }

            public override void Destroy()
            {
                if (mButton != null)
                {
                    mButton.onClick.RemoveListener(OnClick);
                }
                base.Destroy();
            }
        }
    }
}
