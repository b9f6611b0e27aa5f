/*
 * A scroll cell that shows the general behind one FightArmyItemData through a HeroItem on the same
 * object, and bubbles the cell's data when that hero is clicked. Init wires the HeroItem's click
 * to OnClickGeneralInfo, and SetData looks the general up by the army's generalUID.
 */
namespace Civilization.GameLogic.UI
{
    using System;
    using Civilization.Core.Var;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.Service;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using UnityEngine.UI.Extends;
    public class FightArmyLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Bubble event id that FightNoticePanel listens for on its army scroll.
        /// </summary>
        public const int ChooseArmyPanel_ChooseArmy = 2001;

        private HeroItem mHeroItem;

        public FightArmyLoopScrollItem()
        {
        }

        public override void Init()
        {
            this.mHeroItem = this.GetComponent<HeroItem>();
            if (this.mHeroItem != null)
            {
                this.mHeroItem.Init(this.OnClickGeneralInfo);
            }
        }

        private void OnClickGeneralInfo()
        {
            if (this.mHeroItem != null)
            {
                FightArmyItemData fightArmyItemData = this.GetData() as FightArmyItemData;
                // The click is forwarded only while the HeroItem shows this army's general. A cell
                // whose lookup failed in SetData, and which still shows an older general, stays
                // silent.
                if (fightArmyItemData.armyInfo.generalUID.Equals(this.mHeroItem.mGeneral.strUID))
                {
                    this.OnClickGeneral();
                }
            }
        }

        private void OnClickGeneral()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Receivers read the whole FightArmyItemData back with GetObject(0).
            varStore.AddObject(this.GetData());
            BubbleEvent bubbleEvent = new BubbleEvent(ChooseArmyPanel_ChooseArmy, varStore);

            this.DispatchEvent(bubbleEvent);
        }

        public override void Destroy()
        {
            base.Destroy();
            if (this.mHeroItem != null)
            {
                this.mHeroItem.Destroy();
                this.mHeroItem = null;
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            FightArmyItemData item = value as FightArmyItemData;
            if (item == null)
            {
                LogHelper.LogWarning("FightArmyItemData is NULL");

                return;
            }
            // If GeneralInfoService is not running or no general matches, the HeroItem keeps
            // whatever it showed before.
            if (this.mHeroItem != null && API.DataService.StateRunning<GeneralInfoService>())
            {
                General general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(item.armyInfo.generalUID);
                if (general != null)
                {
                    this.mHeroItem.SetData(general, true, null);
                }
            }
        }
    }
}
