/*
 * BattleReportItem drives one battle report cell under a given root object. Start finds the
 * attacker and defender portraits and names and the read button under the root, and hooks the
 * button. SetData clears the cell, converts the JSON through API.Chat.ToChatData and fills the
 * widgets. Clicking read opens one of two overview panels depending on where the report came from.
 * OnDestroy unhooks the button and drops all references.
 */
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Chat;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Core;
using Civilization.Core.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class BattleReportItem
    {
        private CPhotoImage mAttackImage = null;
        private CText mAttackName = null;

        private CPhotoImage mDefendImage = null;
        private CText mDefentName = null;

        private CButton mReadBattlePort = null;

        private BattleReprotChatData battleReprot = null;
        private GameObject mRoot;

        public float Width = 540f;
        public float Height = 140f;

        public BattleReportItem(GameObject go)
        {
            this.mRoot = go;
        }

        /// <summary>
        /// Call this before SetData so the widgets exist; any field left null is skipped by
        /// ClearData and ShowItem.
        /// </summary>
        public void Start()
        {
            mAttackImage = API.UITools.GetChild<CPhotoImage>("Attack/General", mRoot);
            mAttackName = API.UITools.GetChild<CText>("Attack/Name", mRoot);
            mDefendImage = API.UITools.GetChild<CPhotoImage>("Defend/General", mRoot);
            mDefentName = API.UITools.GetChild<CText>("Defend/Name", mRoot);
            mReadBattlePort = API.UITools.GetChild<CButton>("ReadBattle", mRoot);
            if (mReadBattlePort != null)
            {
                mReadBattlePort.onClick.AddListener(OnReadBattleReportHandler);
            }
        }
        
        public void SetActive(bool active)
        {
            if (mRoot != null)
            {
                // Scaling to zero hides the cell while its GameObject stays active.
                mRoot.transform.localScale = active ? Vector3.one : Vector3.zero;
            }
        }

        void OnReadBattleReportHandler()
        {
            if (battleReprot != null)
            {
                // A ChatContentFrom of 1 opens the arena report overview with a unit built from
                // BattleUID, SenderUID and source type 2. Any other value opens the general battle
                // overview from the world-chat origin, using the report's own unit data.
                if (battleReprot.ChatContentFrom != 1)
                {
                    FightTurnSceneData mFightTurnSceneData = new FightTurnSceneData(FightTurnSceneData.OpenType.OverView, ReportFrom.World_Chat);
                    VarStore mData = VarStore.CreateVarStore();
                    mData.AddObject(mFightTurnSceneData);
                    mData.AddObject(this.battleReprot.TurnToReportUnitData());
                    API.UIService.Open<Civilization.GameLogic.Service.BattleOverViewPanelService>(mData);
                }
                else
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    BattleReportUnit mReportUnit = new BattleReportUnit();
                    mReportUnit.mBrrSourceType = 2;
                    mReportUnit.mstrBrrColUid = this.battleReprot.BattleUID;
                    mReportUnit.playerID = this.battleReprot.SenderUID;
                    varStore.AddObject(mReportUnit);

                    API.UIService.Open<ArenaBattleReportOverViewPanelService>(varStore);

                    // The close listener is attached after Open, so the panel's close event closes
                    // the panel through UIService.
                    ArenaBattleReportOverViewPanelService service = API.UIService.Get<ArenaBattleReportOverViewPanelService>();
                    if (service != null)
                        service.AddEventListener(DispatchEventDefine.ArenaBattleReportOverViewPanelCloseEvent, ArenaBattleReportOverViewPanelClose);                   
                
                }
            }
        }

        void ArenaBattleReportOverViewPanelClose(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<ArenaBattleReportOverViewPanelService>();
        }

        public bool SetData(string json)
        {
            // Clearing first means a failed call leaves an empty cell; empty JSON or a null
            // conversion result returns false.
            ClearData();
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            battleReprot = API.Chat.ToChatData(json);
            if (battleReprot == null)
            {
                return false;
            }

            return ShowItem();
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        void ClearData()
        {
            battleReprot = null;

            if (mAttackImage != null)
            {
                mAttackImage.SetTexture(string.Empty, null);
            }
            if (mAttackName != null)
            {
                mAttackName.text = string.Empty;
            }

            if (mDefendImage != null)
            {
                mDefendImage.SetTexture(string.Empty, null);
            }
            if (mDefentName != null)
            {
                mDefentName.text = string.Empty;
            }
        }

        /// <summary>
        /// An empty defender name falls back to the UIBattleReport_Shoujun text. A non-empty guild
        /// name is put in brackets before either name, e.g. [Guild]Name.
        /// </summary>
        bool ShowItem()
        {
            if (battleReprot == null)
                return false;

            if (mAttackImage != null)
            {
                // Without hero info the portrait stays cleared by ClearData.
                DSuperItemInfo mInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(battleReprot.AttackHero);
                if (mInfo != null)
                    mAttackImage.SetTexture(mInfo.ImgBg, mInfo.ImgRecruitSprite, null);
            }
            if (mAttackName != null)
            {
                if (!string.IsNullOrEmpty(battleReprot.AttackGuild))
                {
                    mAttackName.text = API.StringHelper.StringBuilder("[", battleReprot.AttackGuild, "]", battleReprot.Attack);
                }
                else
                {
                    mAttackName.text = battleReprot.Attack;
                }
            }

            if (mDefendImage != null)
            {
                DSuperItemInfo mInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(battleReprot.DefendHero);
                if (mInfo != null)
                    mDefendImage.SetTexture(mInfo.ImgBg, mInfo.ImgRecruitSprite, null);
            }
            if (mDefentName != null)
            {
                string mDefendName = battleReprot.Defend;
                if (string.IsNullOrEmpty(battleReprot.Defend))
                {
                    mDefendName = API.Text.GetUIString("UIBattleReport_Shoujun");
                }

                if (!string.IsNullOrEmpty(battleReprot.DefendGuild))
                {
                    mDefentName.text = API.StringHelper.StringBuilder("[", battleReprot.DefendGuild, "]", mDefendName);
                }
                else
                {
                    mDefentName.text = mDefendName;
                }
            }


            return true;
        }

        public void OnDestroy()
        {
            mAttackImage = null;
            mAttackName = null;

            mDefendImage = null;
            mDefentName = null;

            // Removes the listener that Start added, so the button no longer calls into this item.
            if (mReadBattlePort != null)
            {
                mReadBattlePort.onClick.RemoveListener(OnReadBattleReportHandler);
            }
            mReadBattlePort = null;
            mRoot = null;
        }
    }
}
