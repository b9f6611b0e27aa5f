/*
 * Shows a scrollable list of languages from Config.LanguageInfo and switches the game language
 * when one is picked. OnStart sets the scroll's cell type, listens for the choice event bubbled up
 * by cells and wires a shade button that closes the screen. Open rebuilds the list each time. A
 * chosen language is applied at once when LaunchInfo.bWin is set, and otherwise only after the
 * player confirms an OK/Cancel box. Applying it sets the language type, informs the SDK, resets
 * the app and closes the screen.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class LanguageSetSubUI : ISubUI
    {
        private LoopVerticalScrollRect mLanguageScroll;
        private Button mMaskBtn;

        public LanguageSetSubUI(GameObject go)
            : base(go)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            // Both children are optional: without ChooseScroll no list is shown, and without shade
            // the screen closes only after a language is picked or when Close is called.
            mLanguageScroll = this.GetChild<LoopVerticalScrollRect>("ChooseScroll");
            if (mLanguageScroll != null)
            {
                mLanguageScroll.SetCellClass<LanguageItemCell>();
                mLanguageScroll.AddEventListener(LanguageItemCell.OnChooseLanguage, OnChooseLanguageHanlder);
            }
            mMaskBtn = this.GetChild<Button>("shade");
            if (mMaskBtn!=null)
            {
                mMaskBtn.onClick.AddListener(OnClickMaskHandler);
            }
        }

        public override void Open(VarStore store = null)
        {
            base.Open(store);
            SetLanguageItem();
        }
        
        /// <summary>
        /// Cells are rebuilt from scratch on each open, with one LanguageItemCellData per
        /// LanguageInfo entry (key as type, value as name). A missing or empty table closes the
        /// screen right after base.Open opened it.
        /// </summary>
        private void SetLanguageItem()
        {
            if (Config.LanguageInfo != null && Config.LanguageInfo.Count > 0)
            {
                if (mLanguageScroll != null)
                {
                    mLanguageScroll.ClearCells(false);

                    List<LanguageItemCellData> total = new List<LanguageItemCellData>();
                    foreach (var itr in Config.LanguageInfo)
                    {
                        total.Add(new LanguageItemCellData(itr.Key,itr.Value));
                    }

                    mLanguageScroll.SetObjectsToFill(new global::System.Collections.ArrayList(total));
                    mLanguageScroll.RefillCells();                
                }
            }
            else
            {
                Close();
            }
        }

        private void OnClickMaskHandler()
        {
            Close();
        }
        
        public override void OnDestroy()
        {
            if (mLanguageScroll != null)
            {
                mLanguageScroll.RemoveEventListener(LanguageItemCell.OnChooseLanguage, OnChooseLanguageHanlder);
                mLanguageScroll.ClearCells(false);
                mLanguageScroll = null;
            }

            if (mMaskBtn!=null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickMaskHandler);
                mMaskBtn = null;
            }
            
            base.OnDestroy();
        }
        
        /// <summary>
        /// Without bWin, the event itself is placed at index 0 of a VarStore and handed to the
        /// message box, which passes the store to SureCallBack on confirm.
        /// </summary>
        private void OnChooseLanguageHanlder(BubbleEventBase bEvent)
        {
            if (LaunchInfo.bWin)
            {
                ChangeLanguage(bEvent);    
            }
            else
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(bEvent);

                string tip = API.Text.GetUIString("SystemSettingPanel001");
                API.CommonUI.ShowMsgBox(tip, MessageBoxType.OK_CANCEL, SureCallBack, store);
            }
        }
        
        /// <summary>
        /// Takes back the event stored by OnChooseLanguageHanlder; a null or empty store does
        /// nothing.
        /// </summary>
        private void SureCallBack(VarStore var)
        {
            if (var != null && var.GetCount() > 0)
            {
                BubbleEventBase evt = var.GetObject(0) as BubbleEventBase;
                ChangeLanguage(evt);
            }
        }

        /// <summary>
        /// The language type is read from index 0 of the event data, where LanguageItemCell puts
        /// it. Events of another class, or events without data, are ignored and the screen stays
        /// open.
        /// </summary>
        private void ChangeLanguage(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent beVe = bEvent as BubbleEvent;
                if (beVe != null && beVe.data != null && beVe.data.GetCount() > 0)
                {
                    int type = beVe.data.GetInt(0);
                    SetLanguage(type);
                    Close();
                }
            }
        }
        
        /// <summary>
        /// Nothing happens unless Config.bInternational is set and SetLanguageType accepts the
        /// value. Only then are the SDK platform language updated and the app reset, both before
        /// ChangeLanguage calls Close.
        /// </summary>
        private void SetLanguage(int language)
        {
            if (Config.bInternational)
            {
                if (Launch.Language.Language.SetLanguageType(language))
                {
                    Helper.Sdk.InitSdk.SetPlatformLanguage(language);
                    App.Instance.ResetApp();
                }
            }
        }
        
        public class LanguageItemCell : ScrollCellBase
        {
            public const int OnChooseLanguage = 10001;
            private CText mLanguageName;
            private CButton mChooseBtn;
            
            public override void Init()
            {
                // mChooseBtn is used without a null check, so each row prefab must contain a
                // LanguageItem child.
                mLanguageName = this.GetChild<CText>("LanguageItem/Text");
                mChooseBtn = this.GetChild<CButton>("LanguageItem");
                mChooseBtn.onClick.AddListener(OnChooseLanguageHanlder);
            }
            
            private void OnChooseLanguageHanlder()
            {
                LanguageItemCellData data = GetData() as LanguageItemCellData;
                if (data != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(data.LanguageType);
                    DispatchEvent(new BubbleEvent(OnChooseLanguage, store));
                }
            }

            /// <summary>
            /// LanguageName must be a member name of LanguageType, since Enum.Parse throws for any
            /// other string. The label is built from two keys. The outer key uses the current
            /// LanguageVersion and the key in parentheses uses the member's own value. For example,
            /// with current version 1 and a member English of value 2, the keys are
            /// SystemSettingLanguage1_English and SystemSettingLanguage2_English.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);

                LanguageItemCellData data = value as LanguageItemCellData;
                if (data!=null)
                {
                    Launch.Language.Language.LanguageType currentType = (Launch.Language.Language.LanguageType)Enum.Parse(typeof(Launch.Language.Language.LanguageType), data.LanguageName);
                    string currentLNameStr = API.Text.GetUIString(API.StringHelper.StringBuilder("SystemSettingLanguage", (int) currentType, "_", data.LanguageName));
                    mLanguageName.text = API.StringHelper.StringBuilder(API.Text.GetUIString(API.StringHelper.StringBuilder("SystemSettingLanguage",(int)Launch.Language.Language.LanguageVersion,"_",data.LanguageName)),"(", currentLNameStr, ")");
                }
            }

            public override void Destroy()
            {
                if (mChooseBtn != null)
                {
                    mChooseBtn.onClick.RemoveListener(OnChooseLanguageHanlder);
                    mChooseBtn = null;
                }

                base.Destroy();
            }
        }

        public class LanguageItemCellData
        {
            public int LanguageType { get; private set; }
            public string LanguageName { get; private set; }

            public LanguageItemCellData(int type, string name)
            {
                LanguageType = type;
                LanguageName = name;
            }
        }
    }
}
