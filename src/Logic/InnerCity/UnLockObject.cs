/*
 * NPC for a unit still locked by level. Init reads a region area ID from store slot 4 and fills
 * NpcName and NpcLevel from MainCityDataService by NPC ID. It then loads the model, whose
 * OnModelLoad registers head info. OnRemove removes that head info by Character type and NPC ID.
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
    /// 等级未解锁的npc
    /// </summary>
    public class UnLockObject : ModelObject
    {
        public int NpcLevel { get; private set; }

        public string NpcName { get; private set; }

        public int mRegionAreaID { get; private set; }

        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                bInit = true;
                npcInfo = varstore.GetObject(2) as NpcInfo;
                GameObject obj = varstore.GetObject(3) as GameObject;
                if (npcInfo != null)
                {
                    // SetInfo runs before SetModel, so name and level are already set when
                    // OnModelLoad registers the head info.
                    mRegionAreaID = varstore.GetInt(4);
                    SetInfo();
                    SetModel(obj);
                    return true;
                }
            }
            return false;
        }

        private void SetInfo()
        {
            base.OnModelLoad();
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    // Name and level stay unset when the service is not running or has no entry
                    // for this NPC ID.
                    AreaUnlockArmyInfo localAreaUnlockInfo = mainCityDataService.GetArmyInfo(GetNpcID());
                    if (localAreaUnlockInfo != null)
                    {
                        NpcName = localAreaUnlockInfo.ArmyName;
                        NpcLevel = localAreaUnlockInfo.ArmyLevel;
                    }
                }
            }
        }

        public override void OnRemove()
        {
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                if (headInfo != null)
                {
                    // The entry is keyed by BuildUintType.Character and this NPC's ID, the same ID
                    // used when the head info was registered.
                    headInfo.RemoveHeadInfo(BuildUintType.Character, GetNpcID());
                }
            }
        }

        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                if (headInfo != null)
                {
                    headInfo.InitUnLockObjectHeadInfo(this);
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
            return CharacterType.UnLockNpc;
        }
    }
}
