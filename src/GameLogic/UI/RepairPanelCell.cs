/*
 * Draws one row of the repair list from a DAutoRepairInfo: a localized name, description and
 * button label, plus a cooldown for IDs 1 and 2. For those IDs the remaining seconds are a role
 * timestamp minus server time. While that value is positive, the row shows the cooldown text,
 * disables the button and runs a count timer keyed by a prefix plus the ID. The timer keeps
 * updating the row until the count runs out, and then the button is enabled again. A confirm click
 * bubbles RepairPanelCellEvent with the row's data up to RepairPanel.
 */
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class RepairPanelCell : ScrollCellBase
    {
        /// <summary>
        /// Event ID that RepairPanel listens for on its scroll.
        /// </summary>
        public static int RepairPanelCellEvent = 10001;
        /// <summary>
        /// Timer key for this row's cooldown, rebuilt from the info ID on each SetData.
        /// </summary>
        private string mTimer;
        private const string CDTimerHandler = "XXXCDTimerHandler";
        private CText mName;
        private CText mContent;
        private CButton mConfirm;
        private CText mConfirmBtnTxt;
        private CText mTimeCDTxt;
        public override void Init()
        {
            mName = this.GetChild<CText>("Text");
            mContent = this.GetChild<CText>("Content");

            mConfirm = this.GetChild<CButton>("BtnOk");
            if (mConfirm != null)
            {
                mConfirm.onClick.AddListener(OnConfirmBtnClick);
            }

            mConfirmBtnTxt = this.GetChild<CText>("Text");
            mTimeCDTxt = this.GetChild<CText>("TimeCD");

        }
        public override void SetData(object value)
        {
            base.SetData(value);
            DAutoRepairInfo info = value as DAutoRepairInfo;
            if (info != null)
            {
                if (mConfirmBtnTxt != null)
                {
                    mConfirmBtnTxt.text = API.Text.GetUIString(info.SureBtnContent);
                }

                // Rows are recycled, so the previous data's timer is removed before the key
                // changes; otherwise an old countdown would keep rewriting this row.
                if (Helper.Timer.IsHaveTimer(mTimer))
                {
                    Helper.Timer.DestroyTimer(mTimer);
                }
                // For example, ID 2 gives the key "XXXCDTimerHandler2", so rows with different IDs
                // never share a timer.
                mTimer = API.StringHelper.StringBuilder(CDTimerHandler, info.ID);

                if (mName != null)
                {
                    mName.text = API.Text.GetUIString(info.Name);
                }
                if (mContent != null)
                {
                    mContent.text = API.Text.GetUIString(info.Content);
                }

                switch (info.ID)
                {
                    case 2:
                        // Example: VagrantTime 1000 and server time 940 leave 60 seconds, so the
                        // text shows 60 seconds at once and a 60-second countdown starts.
                        long cdLeft = API.Role.VagrantTime - API.GameTime.GetServerTimestamp;
                        if (cdLeft > 0)
                        {
                            // Called once right away so the cooldown text and disabled button
                            // appear without waiting for the first tick.
                            OnCDimerHandler((int)cdLeft, null);
                            if (Helper.Timer.IsHaveTimer(mTimer))
                            {
                                Helper.Timer.DestroyTimer(mTimer);
                            }

                            // OnCDimerHandler is the count callback, so each tick reruns the same
                            // show or hide logic with the count the timer passes in.
                            Helper.Timer.CreateCountTimer(mTimer, cdLeft, OnCDimerHandler);
                        }
                        else
                        {
                            if (mTimeCDTxt != null)
                            {
                                mTimeCDTxt.gameObject.SetActive(false);
                            }
                            if (mConfirm != null)
                            {
                                mConfirm.interactable = true;
                            }
                        }
                        break;
                    case 1:
                        // Same cooldown handling as ID 2, measured against FireAllArmyTime.
                        long cdLeft2 = API.Role.FireAllArmyTime - API.GameTime.GetServerTimestamp;
                        if (cdLeft2 > 0)
                        {
                            OnCDimerHandler((int)cdLeft2, null);
                            if (Helper.Timer.IsHaveTimer(mTimer))
                            {
                                Helper.Timer.DestroyTimer(mTimer);
                            }
                            Helper.Timer.CreateCountTimer(mTimer, cdLeft2, OnCDimerHandler);
                        }
                        else
                        {
                            if (mTimeCDTxt != null)
                            {
                                mTimeCDTxt.gameObject.SetActive(false);
                            }
                            if (mConfirm != null)
                            {
                                mConfirm.interactable = true;
                            }
                        }
                        break;
                    // Other IDs have no cooldown: the timer text is hidden and the button is
                    // enabled.
                    default:
                        if (mTimeCDTxt != null)
                        {
                            mTimeCDTxt.gameObject.SetActive(false);
                        }
                        if (mConfirm != null)
                        {
                            mConfirm.interactable = true;
                        }
                        break;
                }
            }
        }

        private void OnConfirmBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            // The row's own data object is passed as the event payload so the panel knows which
            // option was confirmed.
            store.AddObject(this.GetData());
            var e = new BubbleEvent(RepairPanelCellEvent, store);
            this.DispatchEvent(e);
        }
        public override void Destroy()
        {
            if (mConfirm != null)
            {
                mConfirm.onClick.RemoveListener(OnConfirmBtnClick);
            }
            // Stops the countdown so it does not keep writing to the destroyed row's widgets.
            if (Helper.Timer.IsHaveTimer(mTimer))
            {
                Helper.Timer.DestroyTimer(mTimer);
            }
            base.Destroy();
        }

        /// <summary>
        /// A positive count shows the formatted remaining time through the UIRedeployCD string and
        /// disables the button. Zero or less hides the text and enables the button. When the TimeCD
        /// child is missing, the whole body is skipped and the button state is not changed.
        /// </summary>
        void OnCDimerHandler(int iCount, VarStore varStore)
        {
            if (mTimeCDTxt != null)
            {
                if (iCount > 0)
                {
                    string surplusTime = API.UITools.GetTimeContent1(iCount);
                    if(mTimeCDTxt != null)
                    {
                        mTimeCDTxt.text = API.Text.GetUIString("UIRedeployCD", surplusTime);
                    }
                    if (mTimeCDTxt != null)
                    {
                        mTimeCDTxt.gameObject.SetActive(true);
                    }
                    if(mConfirm!=null)
                    {
                        mConfirm.interactable = false;
                    }
                }
                else
                {
                    if (mTimeCDTxt != null)
                    {
                        mTimeCDTxt.gameObject.SetActive(false);
                    }
                    if (mConfirm != null)
                    {
                        mConfirm.interactable = true;
                    }
                }
            }
        }
    }
}
