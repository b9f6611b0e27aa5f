/*
 * Formation NPC built on the composite model base: Init takes the NPC record from VarStore slot 2
 * and army and hero IDs as strings from slots 3 and 4, marks itself initialised and builds the
 * model. Its head info in the HeadInfoPanelService follows its life: registered on model load and
 * on ForceUpdate, removed on OnRemove. Clicking it opens the formation panel for the current city
 * and this army, if that panel is not open already.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Define;
using UnityEngine;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public class FormationObject : AssembleObject
    {

        public FormationObject() : base()
        {

        }

        public string ArmyUID { get; private set; }
        public string HeroConfigID { get; private set; }
        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                npcInfo = varstore.GetObject(2) as Lanuch.Serializer.NpcInfo;
                if (npcInfo != null)
                {
                    ArmyUID = varstore.GetString(3);
                    HeroConfigID = varstore.GetString(4);
                    // Set only after the fields are read and just before SetModel, which returns
                    // at once while bInit is false.
                    bInit = true;
                    SetModel();
                    return true;
                }
            }
            return false;
        }

        protected override void OnModelLoad()
        {            
            // base.OnModelLoad is not called here; only the head info and sort layer are set.
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.InitFormationObjectHeadInfo(this);
                 }
            }
            SetSpriteSortLayer("High");
        }


        public override void OnClick()
        {
            base.OnClick();
            // Skipped while the panel is already running, so repeated clicks do not reopen it; the
            // panel gets the city UID first and the army UID second.
            if (API.UIService.StateRunning<FormationService>() == false)
            {
                if (API.DataService.StateRunning < MainCityDataService>())
                {
                    MainCityDataService mcds = API.DataService.Get<MainCityDataService>();
                    if (mcds != null)
                    {
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddString(mcds.strCityUID);
                        varStore.AddString(ArmyUID);
                        API.UIService.Open<FormationService>(varStore);
                    }
                }                
            }
        }

        public override void OnRemove()
        {
            // Head info is removed first, then the base removal destroys the inner model.
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.RemoveHeadInfo(BuildUintType.Character, GetNpcID());
                }
            }
            base.OnRemove();
        }

        public override void ForceUpdate()
        {
            // Base refresh runs first, then the head info is rebuilt with the current data.
            base.ForceUpdate();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.InitFormationObjectHeadInfo(this);
                }
            }
        }

	public override CharacterType GetCharacterType()
{
     return CharacterType.Formation;
}
    }
}
