/*
 * Building NPC model: Init reads the NPC record from VarStore slot 2 and a sprite from slot 3,
 * builds the model from that sprite when the record is present, and puts the sprite on the High
 * sort layer once it loads.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Civilization.Logic.InnerCity
{
    public class BuildObject : ModelObject
    {
        public BuildObject() : base()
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
                }
            }
            // Returns true even when the base Init failed or no NpcInfo was found, in which case
            // no model is built.
            return true;
        }
       

        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            SetSpriteSortLayer("High");
        }

	public override CharacterType GetCharacterType()
{
     return CharacterType.BuildNpc;
}
    }
}
