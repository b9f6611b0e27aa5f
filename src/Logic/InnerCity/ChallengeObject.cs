/*
 * Challenge NPC model: Init reads the NPC record and sprite from slots 2 and 3, then a fixed
 * sequence of challenge settings after them, and builds the model from the sprite. When the model
 * loads it hands itself to the running HeadInfoPanelService, which can read those public settings,
 * and sets the High sort layer.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Define;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using API = Civilization.GameLogic.API;

namespace Civilization.Logic.InnerCity
{
    public class ChallengeObject : ModelObject
    {

        public ChallengeObject() : base()
        {

        }

        #region 挑战相关信息

        //挑战类型
        public int ChallengeType { get; private set; }

        public string ChallengeName { get; private set; }
        //挑战是否由开关条件
        public bool HasOpen { get; private set; }
        public string OpenCondition { get; private set; }
        public int CastleLvOpen { get; private set; }
        public string CastleLvCondition { get; private set; }
        public int EraOpen { get; private set; }
        public string EraCondition { get; private set; }

        public bool DisableChallenge { get; private set; }
        #endregion

        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                bInit = true;
                // Fields are read by a running index, so the caller must add them in exactly this
                // order: record, sprite, type, name, disable flag, open flag, open condition, era
                // level, era condition, castle level, castle condition; for example the challenge
                // type must be slot 4 and the castle condition slot 12.
                int nIndex = 2;
                //第一个参数是npcinfo表，第二个是模型。第三个参数是sprite图
                npcInfo = varstore.GetObject(nIndex++) as Lanuch.Serializer.NpcInfo;
                GameObject sprite = varstore.GetObject(nIndex++) as GameObject;
                if (npcInfo != null)
                {
                    ChallengeType = varstore.GetInt(nIndex++);
                    ChallengeName = varstore.GetString(nIndex++);
                    // The false default is overwritten at once by slot 6.
                    DisableChallenge = false;
                    DisableChallenge = varstore.GetBool(nIndex++);
                    HasOpen = varstore.GetBool(nIndex++);
                    OpenCondition = varstore.GetString(nIndex++);
                    EraOpen = varstore.GetInt(nIndex++);
                    EraCondition = varstore.GetString(nIndex++);
                    CastleLvOpen = varstore.GetInt(nIndex++);
                    CastleLvCondition = varstore.GetString(nIndex++);
                    //设置模型，并添加头信息
                    SetModel(sprite);
                    return true;
                }
            }
            // Reached when the base Init fails or slot 2 is not an NpcInfo; the challenge fields
            // are then left unread.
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
                    hips.InitChallengeObjectHeadInfo(this);
                 }
            }  
            SetSpriteSortLayer("High");
        }

	public override CharacterType GetCharacterType()
{
     return CharacterType.Challenge;
}
    }
}
