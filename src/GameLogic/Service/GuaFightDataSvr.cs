/*
 * Keeps two battle-field records, mExpRecord and mitemRecord, and turns the custom battle-field
 * server message into a reward popup. Create builds both records and registers
 * OnBattleFieldMsgHandler. Start asks the server for each record's data, Stop clears them, and
 * Destroy tears them down and unregisters the handler. Reset runs Stop and then Start, so both
 * records are emptied before they are queried again. The handler parses an item list and a list of
 * general experience entries from the message, wraps them in a FullRewardClass with texts that
 * depend on the player's cards, and opens FullRewardPanelService with it.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.Core.Timer;

namespace Civilization.GameLogic.Service
{
    public class GuaFightDataSvr : BaseService
    {
        public GuaFightDataSvr() { }

        /// <summary>
        /// Set in Create and back to null in Destroy. ExpData passes on null while it is unset, so
        /// callers must expect null before Create and after Destroy.
        /// </summary>
        public BattleFieldGuaHeroExpRecord mExpRecord { get; private set; }
        public List<BattleFieldGuaHeroExpData> ExpData
        {
            get
            {
                if (mExpRecord != null)
                    return mExpRecord.Data;
                return null;
            }
        }

        /// <summary>
        /// Follows the same life cycle as mExpRecord, and ItemData returns null in the same cases.
        /// </summary>
        public BattleFieldGuaItemRecord mitemRecord { get; private set; }
        public List<BattleFieldGuaData> ItemData
        {
            get
            {
                if (mitemRecord != null)
                    return mitemRecord.Data;
                return null;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mExpRecord = new BattleFieldGuaHeroExpRecord();
                mitemRecord = new BattleFieldGuaItemRecord();
                // Destroy removes the handler with the same message ID and method, so the two
                // calls must stay matched or the handler outlives the service.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_FIELD, OnBattleFieldMsgHandler);
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The null checks let Start run without failing if Create did not build the
                // records.
                if (mExpRecord != null)
                {
                    mExpRecord.QueryData();
                }
                if (mitemRecord != null)
                {
                    mitemRecord.QueryData();
                }

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mExpRecord != null)
                {
                    mExpRecord.Clear();
                }
                if (mitemRecord != null)
                {
                    mitemRecord.Clear();
                }
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mExpRecord != null)
                { 
                    // Each record is destroyed before its reference is dropped. A later Start then
                    // skips both queries, because the fields are null.
                    mExpRecord.Destory();
                    mExpRecord = null;
                }
                if (mitemRecord != null)
                {
                    mitemRecord.Destory();
                    mitemRecord = null;
                }
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_FIELD, OnBattleFieldMsgHandler);
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop empties both records before Start queries them again, so rows from before
                // the reset do not mix with the fresh data.
                Stop();
                Start();
                return true;
            }

            return false;
        }

        private void OnBattleFieldMsgHandler(VarStore varStore)
        {
            // Reading starts at slot 2, and every read advances the index. The order of reads
            // below must therefore match the message layout field for field.
            int index = 2;
            int success = varStore.GetInt(index++);
            // Any status other than 1 ends handling, and no popup is shown.
            if (success != 1)
                return;

            GeneralInfoService genInfoService = API.DataService.Get<GeneralInfoService>();
            if (genInfoService == null)
                return;

            // Item section: a count, then that many string/int pairs. For example, a count of 2
            // consumes the next four slots.
            int count = varStore.GetInt(index++);
            List<PropItemCellClass2.ItemData> list = new List<PropItemCellClass2.ItemData>();
            for (int i = 0; i < count; ++i)
            {
                string key = varStore.GetString(index++);
                int value = varStore.GetInt(index++);
                list.Add(new PropItemCellClass2.ItemData(key, value));
            }

            // The general section follows the items directly: a count, then four slots per general
            // (uid, exp, level, levelMax). The General found by uid is passed on as is, even if
            // the lookup finds none.
            int generalsCount = varStore.GetInt(index++);
            List< FullRewardClass.GeneralExp > generals = new List<FullRewardClass.GeneralExp>();
            for (int i = 0; i < generalsCount; ++i)
            {
                string uid = varStore.GetString(index++);
                int exp = varStore.GetInt(index++);
                int level = varStore.GetInt(index++);
                int levelMax = varStore.GetInt(index++);
                FullRewardClass.GeneralExp generalExp = new FullRewardClass.GeneralExp(genInfoService.GetGeneralByUID(uid), exp, level, levelMax);
                generals.Add(generalExp);
            }

            FullRewardClass frc = new FullRewardClass(list, generals, null);

            // times starts at 1 and gains one for each card held. With both cards it is 3, and the
            // multi-reward strings get "3" as their argument. With neither card it stays 1, and
            // the single-reward strings are used.
            int times = 1;
            if (API.Role.HasQuarterCard)
                ++times;
            if (API.Role.HasMonthCard)
                ++times;

            frc.strItemRewardContent = times <= 1 ?
                API.Text.GetUIString("UI_ObtaGuaFighReward") : API.Text.GetUIString("UI_ObtaMulGuaFighAward", new object[] { times.ToString() });
            frc.strGeneralExpContent = times <= 1 ?
                API.Text.GetUIString("UI_ObtaGuaFighExp") : API.Text.GetUIString("UI_ObtaMulGuaFighExp", new object[] { times.ToString() });
            // The panel receives the reward object as the only entry of a fresh VarStore.
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(frc);
            API.UIService.Open<FullRewardPanelService>(var);
        }
    }
}
