/*
 * Transfer NPC built on the composite model base: Init takes the NPC record from VarStore slot 2
 * and a TransferArmyData from slot 3, marks itself initialised and builds the model. Its head info
 * is registered with the HeadInfoPanelService on model load and ForceUpdate and removed on
 * OnRemove, while a click gets only the base behaviour.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Define;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public class TransferObject : AssembleObject
    {
        public TransferObject() : base()
        {

        }
        /// <summary>
        /// 实体对象
        /// </summary>
        public TransferArmyData armyData { get; private set; }

        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                npcInfo = varstore.GetObject(2) as Lanuch.Serializer.NpcInfo;
                if (npcInfo != null)
                {
                    // armyData is null when slot 3 holds no TransferArmyData; Init still succeeds.
                    armyData = varstore.GetObject(3) as TransferArmyData;
                    // Set just before SetModel, which does nothing while bInit is false.
                    bInit = true;
                    SetModel();
                    return true;
                }
            }
            return false;
        }

        protected override void OnModelLoad()
        {
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.InitTransferObjectHeadInfo(this);
                 }
            }  
            SetSpriteSortLayer("High");
        }


        public override void OnClick()
        {
            base.OnClick();
        }

        public override void OnRemove()
        {
            // Head info goes first, then the base removal destroys the inner model.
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
            // Base refresh runs first, then the head info is rebuilt from the current armyData.
            base.ForceUpdate();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.InitTransferObjectHeadInfo(this);
                }
            }
        }

	public override CharacterType GetCharacterType()
{
     return CharacterType.Transfer;
}
    }
}
