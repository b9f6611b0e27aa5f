/*
 * Ruins-activity NPC that walks a path like the other model NPCs, registers its head info once the
 * model has loaded, and draws on the "High" sorting layer.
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
    /// 遗迹活动Npc
    /// </summary>
    public class RuinsBattleObject : ModelObject
    {
        public override bool Init(VarStore varstore = null)
        {
            // Store slots 2 and 3 hold the NpcInfo and the ready model. bInit is set first because
            // SetModel ignores calls made before it. Without NpcInfo this returns false, although
            // pathing has already been set up.
            if (base.Init(varstore))
            {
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
                    headInfo.InitRuinsBattleObjectHeadInfo(this);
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
            return CharacterType.RuinsBattleNpc;
        }
    }
}
