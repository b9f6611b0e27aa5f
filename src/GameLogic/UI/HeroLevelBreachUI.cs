/*
 * Fills a hero level-breach panel and sends the breach request. Open takes a General from slot 0
 * of the VarStore and writes its current level and BreachLevel cap into the texts. It then looks
 * up the next cap, the required item ID and its amount in the HeroLevelBreachSerializer, keyed by
 * that BreachLevel. The amount is coloured by whether the owned card count covers it. The breach
 * button repeats the count check and either shows a system message or sends a HERO_CULTIVATE
 * custom message carrying the hero's UID.
 */
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.SystemText;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class HeroLevelBreachUI : ISubUI
    {

        /// <summary>
        /// Set by Open and read again by the click handler, so a click before a successful Open
        /// does nothing.
        /// </summary>
        private General mGeneral;

        Button mBtnUp;
        CText mOriLevel;
        CText mOriMaxLevel;
        CText mNewLevel;
        CText mNewMaxLevel;
        CText mAmount;

        public HeroLevelBreachUI(GameObject obj) : base(obj, 0, false, false)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            // Each child lookup may fail; every widget is null-checked before use, so a missing
            // child only leaves its text unset.
            mBtnUp = GetChild<Button>("BtnBreach");
            if (mBtnUp != null)
            {
                mBtnUp.onClick.AddListener(OnClickBtnUpHandler);
            }

            mOriLevel = GetChild<CText>("OriLevel");
            mOriMaxLevel = GetChild<CText>("OriMaxLevel");
            mNewLevel = GetChild<CText>("NewLevel");
            mNewMaxLevel = GetChild<CText>("NewMaxLevel");
            mAmount = GetChild<CText>("Amount");

        }

        public override void Open(VarStore store)
        {
            base.Open(store);

            // The `as` cast yields null for anything that is not a General, and the whole fill is
            // then skipped, leaving earlier texts in place.
            this.mGeneral = store.GetObject(0) as General;

            if (mGeneral != null)
            {
                if (mOriLevel != null)
                {
                    mOriLevel.text = API.Text.GetUIString("UIHeroLevelUp008", mGeneral.nLevel);
                }
                if (mOriMaxLevel != null)
                {
                    mOriMaxLevel.text = API.Text.GetUIString("HeroLevelBreach003", mGeneral.BreachLevel);
                }

                if (mNewLevel != null)
                {
                    // Both level texts get the same nLevel; only the max-level texts differ
                    // between the before and after sides.
                    mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", mGeneral.nLevel);
                }

                HeroLevelBreachSerializer xmlSrz = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
                if (xmlSrz != null)
                {
                    if (mNewMaxLevel != null)
                    {
                        mNewMaxLevel.text = API.Text.GetUIString("HeroLevelBreach003", xmlSrz.GetNewBreakLevel(mGeneral.BreachLevel));
                    }

                    string cardId = xmlSrz.GetBreakItemID(mGeneral.BreachLevel);
                    int amount = xmlSrz.GetBreakAmount(mGeneral.BreachLevel);
                    // Stays 0 when there is no item ID or no material service, so any positive
                    // requirement is shown as unmet.
                    int curAmount = 0;

                    if (!string.IsNullOrEmpty(cardId))
                    {
                        MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
                        if (materialService != null)
                        {
                            curAmount = materialService.GetMaterialCardCount(cardId);
                        }
                    }

                    if (mAmount != null)
                    {
                        // Example: 3 required and 2 owned gives red, 3 owned gives white; the text
                        // shows only the requirement, not the owned count.
                        if (amount > curAmount)
                        {
                            mAmount.color = Color.red;
                        }
                        else
                        {
                            mAmount.color = Color.white;
                        }

                        mAmount.text = amount.ToString();
                    }
                }
            }

        }


        public override void OnDestroy()
        {
            base.OnDestroy();

            if (mBtnUp != null)
            {
                mBtnUp.onClick.RemoveListener(OnClickBtnUpHandler);
                // Nulling after removal keeps a second OnDestroy from touching the button again.
                mBtnUp = null;
            }
        }

        private void OnClickBtnUpHandler()
        {
            // Re-reads the requirement and the owned count instead of reusing Open's values, so
            // cards gained or spent since Open are counted.
            HeroLevelBreachSerializer xmlSrz = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
            if (mGeneral != null && xmlSrz != null)
            {
                string cardId = xmlSrz.GetBreakItemID(mGeneral.BreachLevel);
                int amount = xmlSrz.GetBreakAmount(mGeneral.BreachLevel);
                int curAmount = 0;

                if (!string.IsNullOrEmpty(cardId))
                {
                    MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
                    if (materialService != null)
                    {
                        curAmount = materialService.GetMaterialCardCount(cardId);
                    }
                }

                if (amount > curAmount)
                {
                    // On a shortfall only the message is shown and no request is sent.
                    API.CommonUI.ShowSystemText(API.Text.GetSysString("personal_building_msg_21"), SystemType.Text);
                }
                else
                {
                    // The payload holds the fixed integer first and the hero's UID second, in that
                    // order.
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(15);
                    store.AddString(mGeneral.strUID);

                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, store);
                }

            }
        }
    }
}
