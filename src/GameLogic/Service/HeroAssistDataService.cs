/*
 * Tracks assist data for generals. It holds a shared HeroOfficerRecord, per-general skill and
 * event records keyed by objIndex, and talent property maps keyed by general ID. Three custom
 * server notifications become a delayed AssistInfoPanelService popup. Each handler copies the
 * position from the message into a VarStore and waits 0.4 seconds on a timer. It then looks up the
 * general at that position and opens the panel in mode 2 (recruit) or mode 1 (upgrade). Start
 * registers the handlers and queries the officer record; Stop unregisters them and destroys every
 * per-general record; Reset runs Stop then Start.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Core.Net;


namespace Civilization.GameLogic.Service
{
    public class HeroAssistDataService : BaseService
    {

        /// <summary>
        /// Keyed by a general's objIndex. Always reach it through AssistSkillRecordDic, which
        /// recreates it after ClearAJRecordDic sets it to null.
        /// </summary>
        private Dictionary<int, AssistSkillRecord> _assistSkillRecordDic;
        /// <summary>
        /// Same keying and lazy recreation as the skill map, read through AssistEventRecordDic.
        /// </summary>
        private Dictionary<int, AssistEventRecord> _assistEventRecordDic;
        /// <summary>
        /// The outer key is a general's strID. SetTalentProps fills it, and the recruit popup reads
        /// it to attach talent properties.
        /// </summary>
        private Dictionary<string, Dictionary<string, float>> mTalentProps;
        string mPlayerID;
        private Dictionary<int, AssistSkillRecord> AssistSkillRecordDic
        {
            get
            {
                if (_assistSkillRecordDic == null)
                {
                    _assistSkillRecordDic = new Dictionary<int, AssistSkillRecord>();
                }
                return _assistSkillRecordDic;
            }
        }
        private Dictionary<int, AssistEventRecord> AssistEventRecordDic
        {
            get
            {
                if (_assistEventRecordDic == null)
                {
                    _assistEventRecordDic = new Dictionary<int, AssistEventRecord>();
                }
                return _assistEventRecordDic;
            }
        }
        /// <summary>
        /// Created in Create, queried and listened to from Start, cleared in Stop and destroyed in
        /// Destroy.
        /// </summary>
        public HeroOfficerRecord mHeroOfficerRecord { get; private set; }

        public override bool Create()
        {
            if (base.Create())
            {
                mHeroOfficerRecord = new HeroOfficerRecord();
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Each Start replaces the map with an empty one, so talent props stored before
                // Start are dropped.
                mTalentProps = new Dictionary<string, Dictionary<string, float>>();
                if (mHeroOfficerRecord != null)
                {
                    mHeroOfficerRecord.QueryData();
                    mHeroOfficerRecord.RegistCallback(OnHeroOfficerRecordChange);
                    // The three network handlers are registered only when the officer record
                    // exists, that is, after a successful Create. Stop removes them regardless.
                    API.Recived.RegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_ADD, OnHeroSelJobSuccess);//新招聘专家
                    API.Recived.RegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_POS_ADD, OnHeroSelJobSuccess);//职位增加
                    API.Recived.RegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_UPDATE, OnHeroAJSkillUpdate);
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// 收到招聘给武将安排职务结果
        /// </summary>
        private void OnHeroSelJobSuccess(VarStore args)
        {
            // The position is at slot 2. It is copied into a new VarStore because the timer
            // callback receives only that payload.
            int offset = 2;
            int pos = args.GetInt(offset++);
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(pos);

            Helper.Timer.CreateNormalTimer(
                "DelayShowSelJob", 0.4f, DelayShowSelJob, var);
        }

        private void DelayShowSelJob(VarStore var)
        {
            // If GeneralInfoService is missing or no general holds that position when the timer
            // fires, nothing opens.
            int pos = var.GetInt(0);
            GeneralInfoService geneS = API.DataService.Get<GeneralInfoService>();
            if (geneS != null)
            {
                General y = geneS.GetGeneralByPos(pos);
                if (y != null)
                {
                    // Panel payload: the mode, the general, and its talent map only if
                    // SetTalentProps stored one under its strID.
                    VarStore buff = VarStore.CreateVarStore();
                    buff.AddInt(2);//1：升级 2：招聘
                    buff.AddObject(y);
                    if (mTalentProps != null && mTalentProps.ContainsKey(y.strID))
                        buff.AddObject(mTalentProps[y.strID]);
                    API.UIService.Open<AssistInfoPanelService>(buff);
                }
            }
        }

        /// <summary>
        /// 收到武将安排职务后，升级/添加技能 结果
        /// </summary>
        private void OnHeroAJSkillUpdate(VarStore args)
        {
            // Message layout from slot 2: position, skill ID and a third int. All three are copied
            // in order into the timer payload.
            int offset = 2;
            int pos = args.GetInt(offset++);
            int skillID = args.GetInt(offset++);
            int extra = args.GetInt(offset++);
            var var = VarStore.CreateVarStore();
            var.AddInt(pos);
            var.AddInt(skillID);
            var.AddInt(extra);
            Helper.Timer.CreateNormalTimer(
           "DelayHeroAJSkillUpdate", 0.4f, DelayHeroAJSkillUpdate, var);
        }
        private void DelayHeroAJSkillUpdate(VarStore var)
        {
            // Only slot 0 (position) and slot 1 (skill ID) of the payload are read. The panel gets
            // mode 1, the general and the skill ID.
            int pos = var.GetInt(0);
            int id = var.GetInt(1);
            GeneralInfoService geneS = API.DataService.Get<GeneralInfoService>();
            if (geneS != null)
            {
                General y = geneS.GetGeneralByPos(pos);
                if (y != null)
                {
                    var buff = VarStore.CreateVarStore();
                    buff.AddInt(1);//1：升级 2：招聘
                    buff.AddObject(y);
                    buff.AddInt(id);
                    API.UIService.Open<AssistInfoPanelService>(buff);
                }
            }
        }
        /// <summary>
        /// 请求所有武将职务技能信息
        /// </summary>
        public void QueryAllHeroAJRecordData()
        {
            // Null entries from GetGeneralAll are skipped. Every other general gets both its
            // records created or re-queried.
            GeneralInfoService geneS = API.DataService.Get<GeneralInfoService>();
            if (geneS != null)
            {
                List<General> genes = geneS.GetGeneralAll();
                if (genes != null)
                {
                    for (int i = 0; i < genes.Count; i++)
                    {
                        if (genes[i] != null)
                        {
                            QueryHeroAJRecordData(genes[i].objIndex);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 请求武将的职务技能信息
        /// </summary>
        public void QueryHeroAJRecordData(int objIndex)
        {
            // Three cases, repeated for the event map below. With no entry, a record is created,
            // stored, given its callback and queried. With a stored record, it is only queried
            // again, so its callback is registered once. With a stored null, the slot is refilled
            // as in the first case.
            if (!AssistSkillRecordDic.ContainsKey(objIndex))
            {
                AssistSkillRecord aSRecord = new AssistSkillRecord(objIndex);
                AssistSkillRecordDic.Add(objIndex, aSRecord);
                aSRecord.RegistCallBack();
                aSRecord.QueryData();
            }
            else
            {
                AssistSkillRecord tmp = AssistSkillRecordDic[objIndex];
                if (tmp != null)
                {
                    tmp.QueryData();
                }
                else
                {
                    tmp = new AssistSkillRecord(objIndex);
                    AssistSkillRecordDic[objIndex] = tmp;
                    tmp.RegistCallBack();
                    tmp.QueryData();
                }
            }
            if (!AssistEventRecordDic.ContainsKey(objIndex))
            {
                AssistEventRecord aERecord = new AssistEventRecord(objIndex);
                AssistEventRecordDic.Add(objIndex, aERecord);
                aERecord.RegistCallBack();
                aERecord.QueryData();
            }
            else
            {
                AssistEventRecord tmp = AssistEventRecordDic[objIndex];
                if (tmp != null)
                {
                    tmp.QueryData();
                }
                else
                {
                    tmp = new AssistEventRecord(objIndex);
                    AssistEventRecordDic[objIndex] = tmp;
                    tmp.RegistCallBack();
                    tmp.QueryData();
                }
            }
        }
        /// <summary>
        /// 返回指定武将的职务事件
        /// </summary>
        public List<AssistEventRecordInfo> GetAssistEventData(int objIndex)
        {
            // Returns null until QueryHeroAJRecordData has run for objIndex. The null check on the
            // map always passes, because the property getter creates it.
            if (AssistEventRecordDic != null && AssistEventRecordDic.ContainsKey(objIndex))
            {
                return AssistEventRecordDic[objIndex].Data;
            }
            return null;
        }
        public List<AssistSkillRecordInfo> GetAssistSkillData(int objIndex)
        {
            if (AssistSkillRecordDic != null && AssistSkillRecordDic.ContainsKey(objIndex))
            {
                return AssistSkillRecordDic[objIndex].Data;
            }
            return null;
        }
        public Dictionary<int, AssistSkillRecordInfo> GetAssistSkillDataDic(int objIndex)
        {
            // Builds a new dictionary on every call, keyed by skillId. Dictionary.Add throws
            // ArgumentException if two rows share a skillId. Returns null when the general has no
            // skill record.
            List<AssistSkillRecordInfo> rv = GetAssistSkillData(objIndex);
            if (rv != null)
            {
                Dictionary<int, AssistSkillRecordInfo> rvd = new Dictionary<int, AssistSkillRecordInfo>();
                for (int i = 0; i < rv.Count; i++)
                {
                    rvd.Add(rv[i].skillId, rv[i]);
                }
                return rvd;
            }
            return null;
        }
        /// <summary>
        /// 专家安排属性监听
        /// </summary>
        private void OnHeroOfficerRecordChange(RecordMode mode, Record<HeroOfficerData> HeroOfficerRecord, HeroOfficerData item, int row)
        {

        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mHeroOfficerRecord != null)
                {
                    // The record's rows are cleared and its listener removed. The record object
                    // itself remains for the next Start.
                    mHeroOfficerRecord.Clear();
                    mHeroOfficerRecord.UnRegistCallback(OnHeroOfficerRecordChange);
                }
                API.Recived.UnRegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_ADD, OnHeroSelJobSuccess);
                API.Recived.UnRegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_UPDATE, OnHeroAJSkillUpdate);
                API.Recived.UnRegistCustomCallback((int)CustomNetCmd.SC_NOTIFY_AJ_POS_ADD, OnHeroSelJobSuccess);
                // Per-general records are released here, not in Destroy, so each Stop forces them
                // to be re-queried later.
                ClearAJRecordDic();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // The inner maps are the same objects passed to SetTalentProps, so any caller
                // still holding one sees it emptied.
                if (mTalentProps != null)
                {
                    foreach (var it in mTalentProps)
                    {
                        it.Value.Clear();
                    }
                    mTalentProps.Clear();
                    mTalentProps = null;
                }
                if (mHeroOfficerRecord != null)
                {
                    mHeroOfficerRecord.Destory();
                    mHeroOfficerRecord = null;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 是否有未安排并且已经解锁的专家
        /// </summary>
        public bool NotAppoint
        {
            get
            {
                // True as soon as one row is unlocked (IsOpen == 1) and has no general placed
                // (HeroPos == 0). False when the record, its data or its rows are absent.
                bool rv = false;
                if (mHeroOfficerRecord != null && mHeroOfficerRecord.Data != null)
                {
                    List<HeroOfficerData> list = mHeroOfficerRecord.Data;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].IsOpen == 1 && list[i].HeroPos == 0)
                        {
                            rv = true;
                            break;
                        }
                    }
                }
                return rv;
            }
        }
        /// <summary>
        /// 是否有等待领取的专家
        /// </summary>
        public bool NotObtainGift
        {
            get
            {
                bool rv = false;
                // GeneralInfoService must be available, because its result is used without a null
                // check. A general counts only if it is waiting for its gift and has non-empty
                // AJGiftInfo.
                List<General> list = API.DataService.Get<GeneralInfoService>().GetGenerals;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].AJState == General.AJStateEnum.AJS_OVER_WAITGIFT && !string.IsNullOrEmpty(list[i].AJGiftInfo))
                        {
                            rv = true;
                            break;
                        }
                    }
                }
                return rv;
            }
        }

        public void SetTalentProps(string heroID,Dictionary<string, float> talentProps)
        {
            // Creates the map when it is called before Start or after Destroy. An existing entry
            // for heroID is replaced by the new map, not merged into it.
            if (this.mTalentProps == null)
            {
                this.mTalentProps = new Dictionary<string, Dictionary<string, float>>();
            }
            if (mTalentProps.ContainsKey(heroID))
            {
                mTalentProps[heroID] = talentProps;
            }
            else
            {
                mTalentProps.Add(heroID, talentProps);
            }
        }
        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop unregisters the handlers and destroys the per-general records, then Start
                // registers the handlers again and starts a fresh talent map.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        private void ClearAJRecordDic()
        {
            // The getter recreates the map when needed, so this check always passes. Each non-null
            // record is unregistered, cleared and destroyed. The backing field is then nulled, so
            // the next access starts with an empty map.
            if (AssistSkillRecordDic != null)
            {
                foreach (var item in AssistSkillRecordDic)
                {
                    if (item.Value != null)
                    {
                        item.Value.UnregistCallBack();
                        item.Value.Clear();
                        item.Value.Destory();
                    }
                }
                AssistSkillRecordDic.Clear();
                _assistSkillRecordDic = null;
            }
            if (AssistEventRecordDic != null)
            {
                foreach (var item in AssistEventRecordDic)
                {
                    if (item.Value != null)
                    {
                        item.Value.UnregistCallBack();
                        item.Value.Clear();
                        item.Value.Destory();
                    }
                }
                AssistEventRecordDic.Clear();
                _assistEventRecordDic = null;
            }
        }
    }
}
