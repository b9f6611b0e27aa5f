/*
 * Runs the identity check step of deactivation, with two forms chosen by LaunchInfo.bInternet. The
 * "China" group, where name and number are checked by MatchingRole, shows when it is false; the
 * "English" group, which uses an emailed code, shows when it is true. A success raises
 * StepUI4Event1 with two strings in a VarStore, which the owning panel stores as name (index 0)
 * and num (index 1) before moving on. Server replies arrive as JsonData in asynchronous callbacks
 * that read "message" and "msgcode".
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.Lanuch.SystemText;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using Civilization.Launch.Utils;
    using LitJson;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI.Extends;

    public class StepUI4 : ISubUI
    {
        /// <summary>
        /// The only event this step raises. Every path that raises it sends exactly two strings.
        /// </summary>
        public const int StepUI4Event1 = 0x4e21;
        private CButton mNextBtn;
        private CInputField mNumInput;
        private CInputField mNameInput;
        private GameObject mChina;
        private GameObject mEnglish;
        private CButton mGetBtn;
        private CButton mNextBtn2;
        private CInputField mCodeInput;

        public StepUI4(GameObject go) : base(go, 0, false, false)
        {
        }

        private void GetBtnClick()
        {
            // The button stays disabled until the reply arrives, so only one request is in flight.
            // It is re-enabled even when the reply is null.
            this.mGetBtn.interactable = false;
            Helper.Sdk.Aided.AuthEmailRole(API.Role.AccountID.ToString(), delegate (JsonData info) {
                this.mGetBtn.interactable = true;
                if (info != null)
                {
                    string message = info["message"].ToString();
                    string msgCode = info["msgcode"].ToString();
                    // Codes are compared as text here. "1" shows key DeactivateAccountPanel035 and
                    // stays on this step; "13125" shows key 036 and advances with two empty
                    // strings; anything else shows the server's message.
                    if (msgCode == "1")
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel035"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                    }
                    else if (msgCode == "13125")
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel036"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                        VarStore store = VarStore.CreateVarStore();
                        // Both strings are empty, so the panel's name and num become empty.
                        store.AddString(string.Empty);
                        store.AddString(string.Empty);
                        Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI4Event1, store);
                        base.DispatchEvent(bEvent);
                    }
                    else
                    {
                        API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text, false);
                    }
                }
            });
        }

        private void NextBtnClick()
        {
            // The name is checked before the number, so when both are empty only the name prompt
            // (DeactivateAccountPanel028) shows.
            if ((this.mNameInput != null) && (this.mNumInput != null))
            {
                if (string.IsNullOrEmpty(this.mNameInput.text))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel028"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
                else if (string.IsNullOrEmpty(this.mNumInput.text))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel027"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
                else
                {
                    // The argument order is number, name, then account.
                    Helper.Sdk.Aided.MatchingRole(this.mNumInput.text, this.mNameInput.text, API.Role.Account, delegate (JsonData info) {
                        if (info != null)
                        {
                            string message = info["message"].ToString();
                            string msgCode = info["msgcode"].ToString();
                            // Here msgcode is parsed as an int with 0 as the fallback, so a
                            // non-numeric code counts as failure.
                            if (API.StringHelper.IntParse(msgCode, 0) == 1)
                            {
                                VarStore store = VarStore.CreateVarStore();
                                // Name goes first and number second, matching what StepBack4
                                // reads.
                                store.AddString(this.mNameInput.text);
                                store.AddString(this.mNumInput.text);
                                Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI4Event1, store);
                                base.DispatchEvent(bEvent);
                            }
                            else
                            {
                                API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// English-form submit: it only checks that a code was typed and makes no server call
        /// itself.
        /// </summary>
        private void NextBtnClick2()
        {
            if (this.mCodeInput != null)
            {
                if (string.IsNullOrEmpty(this.mCodeInput.text))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel037"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                }
                else
                {
                    VarStore store = VarStore.CreateVarStore();
                    // The code is sent in the name slot with an empty number, so step 5 later
                    // passes it on as panel.name.
                    store.AddString(this.mCodeInput.text);
                    store.AddString(string.Empty);
                    Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI4Event1, store);
                    base.DispatchEvent(bEvent);
                }
            }
        }

        public override void OnDestroy()
        {
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.RemoveListener(new UnityAction(this.NextBtnClick));
                this.mNextBtn = null;
            }
            if (this.mGetBtn != null)
            {
                this.mGetBtn.onClick.RemoveListener(new UnityAction(this.GetBtnClick));
                this.mGetBtn = null;
            }
            if (this.mNextBtn2 != null)
            {
                this.mNextBtn2.onClick.RemoveListener(new UnityAction(this.NextBtnClick2));
                this.mNextBtn2 = null;
            }
            base.OnDestroy();
        }

        public override void OnStart()
        {
            this.mChina = base.GetChild("China");
            this.mEnglish = base.GetChild("English");
            // One of the two groups is shown and the other hidden. If either child is missing,
            // only the other one is toggled.
            if (LaunchInfo.bInternet)
            {
                if (this.mChina != null)
                {
                    this.mChina.gameObject.SetActive(false);
                }
                if (this.mEnglish != null)
                {
                    this.mEnglish.gameObject.SetActive(true);
                }
            }
            else
            {
                if (this.mChina != null)
                {
                    this.mChina.gameObject.SetActive(true);
                }
                if (this.mEnglish != null)
                {
                    this.mEnglish.gameObject.SetActive(false);
                }
            }
            this.mNextBtn = base.GetChild<CButton>("NextBtn");
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.AddListener(new UnityAction(this.NextBtnClick));
            }
            // The China-form inputs sit at the root while the English ones are under "English/",
            // so the two forms have separate number fields.
            this.mNumInput = base.GetChild<CInputField>("NumInput");
            this.mNameInput = base.GetChild<CInputField>("NameInput");
            this.mGetBtn = base.GetChild<CButton>("English/GetBtn");
            if (this.mGetBtn != null)
            {
                this.mGetBtn.onClick.AddListener(new UnityAction(this.GetBtnClick));
            }
            this.mNextBtn2 = base.GetChild<CButton>("English/NextBtn");
            if (this.mNextBtn2 != null)
            {
                this.mNextBtn2.onClick.AddListener(new UnityAction(this.NextBtnClick2));
            }
            this.mCodeInput = base.GetChild<CInputField>("English/NumInput");
        }
    }
}
