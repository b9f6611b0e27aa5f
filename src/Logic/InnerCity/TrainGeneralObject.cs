/*
 * General-training NPC that walks a path like the other model NPCs, registers its head info
 * through InitTrainGeneralObjectHeadInfo once the model has loaded, and draws on the "High"
 * sorting layer.
 */
namespace Civilization.Logic.InnerCity
{
    using UnityEngine;
    using Core.Var;
    using Lanuch.Serializer;
    using GameLogic.Service;
    using Launch.Define;
    using GameLogic;
    /// <summary>
    ///将军印练将npc
    /// </summary>
    public class TrainGeneralObject : ModelObject
    {
        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                // Slots 2 and 3 hold the NpcInfo and the model. bInit is set first because
                // SetModel ignores calls made before it; without NpcInfo this returns false.
                bInit = true;
                npcInfo = varstore.GetObject(2) as NpcInfo;
                GameObject obj = varstore.GetObject(3) as GameObject;
                if (npcInfo != null)
                {
                    SetModel(obj);
                    return true;
                }
            }
            return false;
        }


        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                if (headInfo != null)
                {
                    headInfo.InitTrainGeneralObjectHeadInfo(this);
                }
            }
            SetSpriteSortLayer("High");
        }

        /// <summary>
        /// 获得Npc 类型
        /// </summary>
        /// <returns></returns>
        public override CharacterType GetCharacterType()
        {
            return CharacterType.TrainGeneralNpc;
        }
    }
}
