/*
 * Shows a breakdown of one of a general's four stats (attack, defense, develop, policy) into a
 * base value and its bonus sources. Start stores the general and the detail type from the caller's
 * VarStore. The actual rendering runs when the panel raises AFTER_SHOW_PANEL, or when a caller
 * invokes one of the public UpdateUI overloads; all of these end in the private UpdateUI. That
 * method reloads the talent and free-talent tables from HeroTalentDataService and gets the stat
 * totals from HeroManager. It picks per-source values by a stat key and hands a title, a
 * description and a label-to-text map to the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
    public class HeroPropDetailService : BaseService
    {
        /// <summary>
        /// Values are read from index 1 of the start VarStore. TypeTalent has no case in UpdateUI's
        /// switch.
        /// </summary>
        public enum PropDetailType
        {
            Atk = 0,// 攻击
            Def = 1,// 防御
            Develop = 2,// 发展
            Policy = 3,// 政策
            TypeTalent = 4,

        }
        private HeroPropDetail mPanel = null;
        /// <summary>
        /// Set from start data index 0 or by UpdateUI(VarStore). Nothing renders while it is null.
        /// </summary>
        private General mGeneral = null;
        private PropDetailType mDetailType;
        /// <summary>
        /// Talent bonuses keyed by stat key, such as "AtkAdd". It can come from optional index 2 of
        /// the start data, but it is replaced by HeroTalentDataService's table whenever that
        /// service is found.
        /// </summary>
        private Dictionary<string, float> mTalentProps;
        /// <summary>
        /// Free-talent bonuses, looked up under their own key names. UpdateUI replaces it with the
        /// talent data service's table, and Destroy clears it and sets it to null.
        /// </summary>
        private Dictionary<string, float> mFreeTalentPropInfoList = new Dictionary<string, float>();

        public HeroPropDetailService()
        { }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }


            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if ( base.Start(varStore) == true)
            {
                mPanel = Helper.GUI.ShowPanel<HeroPropDetail>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(HeroPropDetail.AFTER_SHOW_PANEL, OnAfterShowPanel);

                // At least two entries are needed to take the general and the type, and a third
                // entry, if present, is taken as the talent table. With fewer entries the fields
                // keep their previous values.
                if (varStore != null && varStore.GetCount() >= 2)
                {
                    mGeneral = varStore.GetObject(0) as General;
                    mDetailType = (PropDetailType)varStore.GetInt(1);

                    if (varStore.GetCount() > 2)
                    {
                        mTalentProps = varStore.GetObject(2) as Dictionary<string, float>;
                    }
                }

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                Helper.GUI.HidePanel<HeroPropDetail>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                // Guards against the list having already been set to null.
                if (mFreeTalentPropInfoList != null)
                {
                    mFreeTalentPropInfoList.Clear();
                    mFreeTalentPropInfoList = null;
                }

                Helper.GUI.DestroyPanel<HeroPropDetail>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }

            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroPropDetailService>();
        }

        /// <summary>
        /// Runs the full recompute each time the panel reports it has been shown, using the fields
        /// that Start set.
        /// </summary>
        private void OnAfterShowPanel(BubbleEventBase bEvent)
        {
            UpdateUI();
        }

        /// <summary>
        /// The given table is kept only if HeroTalentDataService cannot be found, because
        /// UpdateUI() overwrites mTalentProps otherwise.
        /// </summary>
        public void UpdateUI(Dictionary<string, float> talentProps)
        {
            mTalentProps = talentProps;
            UpdateUI();
        }

        public void UpdateUI(VarStore varStore)
        {
            // Needs more than two entries, unlike Start, which accepts exactly two. It reads only
            // the general and the type and leaves the talent table to be reloaded.
            if (varStore != null && varStore.GetCount() > 2)
            {
                mGeneral = varStore.GetObject(0) as General;
                mDetailType = (PropDetailType)varStore.GetInt(1);

                UpdateUI();
            }
        }

        /// <summary>
        /// Does nothing without a general. The talent data service is looked up fresh on every
        /// call.
        /// </summary>
        private void UpdateUI()
        {
            if (mGeneral != null)
            {
                HeroTalentDataService heroTalentData = API.DataService.Get<HeroTalentDataService>();
                if (heroTalentData != null && mGeneral != null)
                {
                    mTalentProps = heroTalentData.GetTalentProp(mGeneral.objIndex);
                    mFreeTalentPropInfoList = heroTalentData.GetFreeTalentProp(mGeneral.objIndex);
                }

                float attackAdd = 0f;
                float defAdd = 0f;
                float develop = 0f;
                float policy = 0f;
                // Fills the four bonus totals by reference. For the chosen stat, this total
                // becomes result, the sum that the sources below are subtracted from.
                HeroManager.Instance.GetAddProp(mGeneral, ref attackAdd, ref defAdd, ref develop, ref policy);

                float result = 0f;
                float handBook = 0f;
                float stage = 0f;
                float talent = 0f;
                float freeTalent = 0f;
                float other = 0f;

                Dictionary<string, float> bondProp = HeroManager.Instance.GetBondPropDetail(mGeneral);
                Dictionary<string, float> stageProp = HeroManager.Instance.GetStagePropDetail(mGeneral);

                // Dictionary.Add throws on a repeated key, so every localized label used here must
                // resolve to distinct text.
                Dictionary<string, string> props = new Dictionary<string, string>();
                string title = string.Empty;
                string titleContent = string.Empty;
                string key = string.Empty;
                switch (mDetailType)
                {
                    case PropDetailType.Atk:
                        {
                            result = attackAdd;
                            title = API.StringHelper.StringBuilder(API.Text.GetUIString("UICard001"), API.Text.GetUIString("HeroCardInfoPanel_Attack"));
                            titleContent = API.Text.GetUIString("attack_desc");
                            // The base value is the current stat minus its bonus, floored. For
                            // example, Attack 350 with attackAdd 100.4 gives FloorToInt(249.6) =
                            // 249.
                            props.Add(API.Text.GetUIString("Hero_BaseAtk"), Mathf.FloorToInt((mGeneral.Attack - attackAdd)).ToString());
                            props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("Res_163"), ":"), API.StringHelper.StringBuilder("+", mGeneral.AtkResAdd.ToString()));
                            // Holds the resource bonus for now; it is subtracted later when the
                            // remainder is computed.
                            other = mGeneral.AtkResAdd;

                            // For attack, the free-talent key differs from the shared key
                            // ("AttackAdd" against "AtkAdd"). The other three stats use the same
                            // name in both.
                            if (mFreeTalentPropInfoList != null && mFreeTalentPropInfoList.ContainsKey("AttackAdd"))
                            {
                                freeTalent = mFreeTalentPropInfoList["AttackAdd"];
                            }
                            // This key selects the stat's entry in the bond, stage and talent
                            // tables below. A missing entry shows "+0" and contributes 0.
                            key = "AtkAdd";

                        }
                        break;
                    case PropDetailType.Def:
                        {
                            result = defAdd;
                            title = API.StringHelper.StringBuilder(API.Text.GetUIString("UICard001"), API.Text.GetUIString("HeroCardInfoPanel_Defend"));
                            titleContent = API.Text.GetUIString("defend_desc");
                            props.Add(API.Text.GetUIString("Hero_BaseDef"), Mathf.FloorToInt((mGeneral.Defense - defAdd)).ToString());
                            props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("Res_164"), ":"), API.StringHelper.StringBuilder("+", mGeneral.DefResAdd.ToString()));
                            other = mGeneral.DefResAdd;

                            if (mFreeTalentPropInfoList != null && mFreeTalentPropInfoList.ContainsKey("DefAdd"))
                            {
                                freeTalent = mFreeTalentPropInfoList["DefAdd"];
                            }

                            key = "DefAdd";
                        }
                        break;
                    case PropDetailType.Develop:
                        {
                            result = develop;
                            title = API.StringHelper.StringBuilder(API.Text.GetUIString("UICard001"), API.Text.GetUIString("HeroCardInfoPanel_Speed"));
                            titleContent = API.Text.GetUIString("speed_desc");
                            props.Add(API.Text.GetUIString("Hero_BaseDevelop"), Mathf.FloorToInt((mGeneral.Develop - develop)).ToString());
                            props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("Res_165"), ":"), API.StringHelper.StringBuilder("+", mGeneral.DevelopResAdd.ToString()));
                            other = mGeneral.DevelopResAdd;

                            if (mFreeTalentPropInfoList != null && mFreeTalentPropInfoList.ContainsKey("DevelopAdd"))
                            {
                                freeTalent = mFreeTalentPropInfoList["DevelopAdd"];
                            }

                            key = "DevelopAdd";
                        }
                        break;
                    case PropDetailType.Policy:
                        {
                            result = policy;
                            title = API.StringHelper.StringBuilder(API.Text.GetUIString("UICard001"), API.Text.GetUIString("HeroCardInfoPanel_Politics"));
                            titleContent = API.Text.GetUIString("politics_desc");
                            props.Add(API.Text.GetUIString("Hero_BasePolicy"), Mathf.FloorToInt((mGeneral.Policy - policy)).ToString());
                            props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("Res_166"), ":"), API.StringHelper.StringBuilder("+", mGeneral.PolicyResAdd.ToString()));
                            other = mGeneral.PolicyResAdd;

                            if (mFreeTalentPropInfoList != null && mFreeTalentPropInfoList.ContainsKey("PolicyAdd"))
                            {
                                freeTalent = mFreeTalentPropInfoList["PolicyAdd"];
                            }

                            key = "PolicyAdd";
                        }
                        break;
                }

                // Bond values are labelled with the HandBook text.
                if (bondProp.ContainsKey(key))
                {
                    handBook = bondProp[key];
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("HeroCardInfoPanel_HandBook"), ":"), API.StringHelper.StringBuilder("+", handBook.ToString()));
                }
                else
                {
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("HeroCardInfoPanel_HandBook"), ":"), "+0");
                }

                if (stageProp.ContainsKey(key))
                {
                    stage = stageProp[key];
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("HeroCardAdvancePanel_Title"), ":"), API.StringHelper.StringBuilder("+", stage.ToString()));
                }
                else
                {
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("HeroCardAdvancePanel_Title"), ":"), "+0");
                }


                // The talent table may be null when neither the start data nor the data service
                // provided one, and the row then shows "+0".
                if (mTalentProps != null && mTalentProps.ContainsKey(key))
                {
                    talent = mTalentProps[key];
                    props.Add(API.Text.GetUIString("Hero_BaseTalent"), API.StringHelper.StringBuilder("+", talent));
                }
                else
                {
                    props.Add(API.Text.GetUIString("Hero_BaseTalent"), "+0");
                }

                props.Add(API.Text.GetUIString("Hero_FreeTalent"), API.StringHelper.StringBuilder("+", freeTalent.ToString()));
                // Whatever part of the total no listed source explains is shown as the remaining
                // bonus. For example, result 100, handbook 20, stage 30, talent 10, resource 15
                // and free talent 5 leave 20, shown as "+20". Sources summing past the total give
                // a negative value, which is shown as "+0".
                other = (result - handBook - stage - talent - other - freeTalent);
                if (other > 0)
                {
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("UI_Equip05"), ":"), API.StringHelper.StringBuilder("+", other.ToString()));
                }
                else
                {
                    props.Add(API.StringHelper.StringBuilder(API.Text.GetUIString("UI_Equip05"), ":"), "+0");
                }

                // The panel receives the title, the description and the whole label-to-value map
                // in one call.
                mPanel.Show(title, titleContent, props);
            }
        }

    }
}
