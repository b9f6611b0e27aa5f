/*
 * Hero list entry for an alliance fort that adds a troop bar to the base hero item. OnStart finds
 * the slider and its label. OnShow takes a RepatriateArmyData from slot 0 of the VarStore. It
 * shows that entry's soldier count against the total current soldiers of every general in the same
 * army, read from GeneralInfoService.
 */
using Civilization.GameLogic.View;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.View.Item;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using System;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Event;
using Civilization.GameLogic.ServerData;
using static Civilization.GameLogic.Define.HeroAssistDef;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.View.Item
{
   public class AllianceFortArmyItem : HeroItemBase
    {
        private RepatriateArmyData mItem;

        private Slider mSliderTroops;

        private CText mNum;

        public AllianceFortArmyItem(GameObject go) : base(go)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mSliderTroops = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            mNum = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
        }

       
        /// <summary>
        /// 设置自身数据
        /// </summary>
        public override void OnShow(General general,VarStore varStore =null)
        {
            base.OnShow(general, varStore);
            if (varStore !=null)
            {
                mItem = varStore.GetObject(0) as RepatriateArmyData;

                // The denominator is that army-wide sum. For example, generals with 300 and 200
                // current soldiers give 500, and an entry with 300 soldiers fills the bar to 0.6
                // and reads 300/500.
                int MaxSoldiers = GetMaxMaxSoldiers(general.strArmyID);

                // This guards the division. When no general matches, or the service is not
                // running, the sum is 0 and the bar is emptied.
                if (MaxSoldiers > 0) {

                    // Multiplying by 1f forces float division; integer division would turn every
                    // partial fill into 0.
                    mSliderTroops.value = mItem.nSoldier * 1f / MaxSoldiers;

                }
                else { mSliderTroops.value = 0; }

                mNum.text = API.StringHelper.StringBuilder(mItem.nSoldier, "/", (MaxSoldiers));
            }


        }

         private int GetMaxMaxSoldiers(string ArmyUID)
        {
            int sum = 0;
            // If GeneralInfoService is not in its running state, the method returns 0 without
            // scanning.
            if (API.DataService.StateRunning<Civilization.GameLogic.Service.GeneralInfoService>())
            {
                Civilization.GameLogic.Service.GeneralInfoService GeneralInfoService = API.DataService.Get
                    <Civilization.GameLogic.Service.GeneralInfoService>();

                Civilization.GameLogic.ServerData.General general = null;

                for (int i = 0; i < GeneralInfoService.GetGenerals.Count; i++)
                {
                    general = GeneralInfoService.GetGenerals[i];
                    // Generals with no army id are skipped, and ids are compared with exact string
                    // equality.
                    if (general != null && !string.IsNullOrEmpty(general.strArmyID) && general.strArmyID.Equals(ArmyUID))
                    {
                        sum += general.nCurSoldiers;
                    }
                }
            }


            return sum;
        }


        /// <summary>
        /// 隐藏控件
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
