/*
 * Shows the declare-war dialog. Show fills a scroll list of conditions and enables the declare
 * button only when every condition holds, while SetRandomStratagem and SetStratagem set the chosen
 * stratagem and its label. Listeners follow the panel through integer event codes:
 * AFTER_SHOW_PANEL after each show, and on declaring DECLA_WAR, then STRATAGEM carrying the
 * choice, then the close event. OnStart has to run before the other methods, because they use the
 * children it looks up without null checks.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Event;
    using Civilization.Core.Helpers;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch.Event;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class DeclaWarPanel : IPanel
    {
        /// <summary>
        /// Codes sent through DispatchEvent. The close event uses DispatchEventDefine instead.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 0x7d2;
        public const int DECLA_WAR = 0x7d3;
        public const int STRATAGEM = 0x7d4;
        private CButton mDeclaWarBtn;
        private CButton mStratagemBtn;
        private Button mCloseBtn;
        private CText mStratagemTxt;
        private CText mTitleTxt;
        private LoopScrollRect mRect;
        private CRawImage mBgTex;
        private DStratagemWarInfo mStratageminfo;
        /// <summary>
        /// True only while every value passed to the last Show call was true. It alone decides
        /// whether the declare button can be pressed.
        /// </summary>
        private bool mDeclaWarCond;

        public DeclaWarPanel() : base("DeclaWarPanel", true)
        {
        }

        private void OnClickClose()
        {
            base.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickDecla()
        {
            // DECLA_WAR goes out first, then the stratagem payload, and the close event last, so
            // listeners receive both before the panel closes.
            base.DispatchEvent(new UIEvent(DECLA_WAR, null));
            this.OnSendStratagem();
            base.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickStratagem()
        {
            API.UIService.Open<StratagemPanelService>(null);
        }

        public override void OnDestroy()
        {
            if (this.mRect != null)
            {
                this.mRect.ClearCells(false);
                this.mRect.RemoveEventListeners();
                this.mRect = null;
            }
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.RemoveListener(new UnityAction(this.OnClickClose));
                this.mCloseBtn = null;
            }
            if (this.mDeclaWarBtn != null)
            {
                this.mDeclaWarBtn.onClick.RemoveListener(new UnityAction(this.OnClickDecla));
                this.mDeclaWarBtn = null;
            }
            if (this.mStratagemBtn != null)
            {
                this.mStratagemBtn.onClick.RemoveListener(new UnityAction(this.OnClickStratagem));
                this.mStratagemBtn = null;
            }
            this.mBgTex = null;
            base.OnDestroy();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        private void OnSendStratagem()
        {
            // The payload is three ints: 0, then either the fixed pair 1 and 0 when no stratagem
            // info is set (the random choice), or the stratagem's RandType and ID.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);
            if (this.mStratageminfo == null)
            {
                store.AddInt(1);
                store.AddInt(0);
            }
            else
            {
                store.AddInt(this.mStratageminfo.RandType);
                store.AddInt(this.mStratageminfo.ID);
            }
            base.DispatchEvent(new UIEvent(STRATAGEM, store));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            // Each show resets the choice to random, so a stratagem picked during an earlier
            // opening is not reused.
            this.SetRandomStratagem();
            base.DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));
        }

        public override void OnStart()
        {
            this.mStratagemTxt = base.GetChild<CText>("StratagemName/Text");
            this.mDeclaWarBtn = base.GetChild<CButton>("BtnDecla");
            this.mDeclaWarBtn.onClick.AddListener(new UnityAction(this.OnClickDecla));
            // Starts disabled until Show has checked the conditions.
            this.mDeclaWarBtn.interactable = false;
            this.mStratagemBtn = base.GetChild<CButton>("BtnStratagem");
            this.mStratagemBtn.onClick.AddListener(new UnityAction(this.OnClickStratagem));
            this.mCloseBtn = base.GetChild<Button>("UIFrame/btnClose");
            this.mCloseBtn.onClick.AddListener(new UnityAction(this.OnClickClose));
            this.mRect = base.GetChild<LoopScrollRect>("CondScroll");
            this.mRect.SetCellClass<DeclaCondCell>();
            this.mTitleTxt = base.GetChild<CText>("UIFrame/Title");
            this.mBgTex = base.GetChild<CRawImage>("UIFrame/Bg");
            if (this.mBgTex != null)
            {
                API.UITools.SetRawImage(this.mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
        }

        public void SetRandomStratagem()
        {
            // A null info means random, and OnSendStratagem then sends the pair 1, 0.
            this.mStratageminfo = null;
            this.mStratagemTxt.text = API.Text.GetUIString("UI_Stratagem_Random");
        }

        public void SetStratagem(int stratagemID)
        {
            string str = string.Empty;
            // If the serializer is missing, mStratageminfo keeps its previous value while the
            // label shows the empty text. If the ID is not found, it becomes null and counts as
            // random.
            DStratagemWarSer xmlSerializer = API.Serial.GetXmlSerializer<DStratagemWarSer>(string.Empty);
            if (xmlSerializer != null)
            {
                this.mStratageminfo = xmlSerializer.GetDStratagemWarInfo(stratagemID);
                if (this.mStratageminfo != null)
                {
                    str = this.mStratageminfo.Name;
                }
            }
            if (string.IsNullOrEmpty(str))
            {
                this.mStratagemTxt.text = API.Text.GetUIString("UI_DeclarWar_Stratagem_Empty");
            }
            else
            {
                // The stratagem's Name is itself a text key and is looked up here.
                this.mStratagemTxt.text = API.Text.GetUIString(str);
            }
            this.UpdateDeclaWarBtnInter();
        }

        public void Show(SortedDictionary<DeclaWarPanelService.DeclaCond, bool> mCondDic, string buildName)
        {
            if (mCondDic != null)
            {
                List<DeclaCondData> list = new List<DeclaCondData>();
                // Starts true and any false value turns it off, so an empty dictionary leaves the
                // button enabled.
                this.mDeclaWarCond = true;
                foreach (KeyValuePair<DeclaWarPanelService.DeclaCond, bool> pair in mCondDic)
                {
                    if (!pair.Value)
                    {
                        this.mDeclaWarCond = false;
                    }
                    // The key's integer value forms the text key, so a key of 3 gives
                    // "DeclaCond_3". SortedDictionary yields the rows in key order.
                    string gText = "DeclaCond_" + ((int) pair.Key);
                    if (pair.Key == DeclaWarPanelService.DeclaCond.DeclaFirstly)
                    {
                        // Only the DeclaFirstly condition receives the building name as a format
                        // argument.
                        gText = API.Text.GetUIString(gText, new object[] { buildName });
                    }
                    else
                    {
                        gText = API.Text.GetUIString(gText);
                    }
                    list.Add(new DeclaCondData { desc = gText, cond = pair.Value });
                }
                // Old rows are cleared before the new list is filled, so each Show replaces the
                // list.
                this.mRect.ClearCells(false);
                this.mRect.SetObjectsToFill(new ArrayList(list));
                this.UpdateDeclaWarBtnInter();
            }
        }

        public void ShowBuildName(string buildName)
        {
            this.mTitleTxt.text = API.Text.GetUIString("UI_DeclaWarTitle", new object[] { buildName });
        }

        private void UpdateDeclaWarBtnInter()
        {
            this.mDeclaWarBtn.interactable = this.mDeclaWarCond;
        }
    }
}
