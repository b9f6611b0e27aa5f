/*
 * Arena NPC model: Init reads the NPC record from VarStore slot 2 and a sprite GameObject from
 * slot 3, builds the model from that sprite, and fails when the record is missing. Once the model
 * loads it registers its head info with the running HeadInfoPanelService and moves the sprite to
 * the High sort layer.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.EventSystems;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public class BattleArenaObject : ModelObject
    {
        public BattleArenaObject() : base()
        {

        }

        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                bInit = true;
                //第一个参数是npcinfo表，第二个是模型。第三个参数是sprite图
                npcInfo = varstore.GetObject(2) as Lanuch.Serializer.NpcInfo;
                GameObject sprite = varstore.GetObject(3) as GameObject;
                if (npcInfo != null)
                {
                    //设置模型，并添加头信息
                    SetModel(sprite);
                    return true;
                }
            }
            // Reached when the base Init fails or slot 2 is not an NpcInfo; no model is built
            // then.
            return false;
        }


        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService hips = API.UIService.Get<HeadInfoPanelService>();
                if (hips != null)
                {
                    hips.InitBattleArenaObjectHeadInfo(this);
                 }
            }  
            SetSpriteSortLayer("High");
        }

	public override CharacterType GetCharacterType()
{
     return CharacterType.BattleArenaNpc;
}
    }
}
