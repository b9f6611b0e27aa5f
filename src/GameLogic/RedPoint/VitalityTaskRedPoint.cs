/*
 * Lights the vitality reward point when some reward box of the current era has a threshold the
 * role has reached but not yet claimed. Init builds one StageItem per box, keyed by box index from
 * VitalityRewardSerializer for WorldTrendDataService's CurAgeId, using era 0 when that service
 * isn't running. It then marks claimed boxes from the ActivityAward bitmask. A VitalityRecv change
 * re-reads the bitmask, while a VitalityValue change only re-evaluates. Both paths end in Fresh,
 * which updates box stages and stops at the first claimable box.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.RedPoint
{
    public class VitalityTaskRedPoint : BaseRedPoint
    {
        /// <summary>
        /// Filled on first access through the activityTaskSerializer property.
        /// </summary>
        VitalityRewardSerializer _activityTaskSerializer;

        /// <summary>
        /// Maps box index to stage. It is rebuilt in Init and looked up by bit position from the
        /// claim mask.
        /// </summary>
        private Dictionary<int, StageItem> ActivityBoxStateDic = new Dictionary<int, StageItem>();

        public VitalityTaskRedPoint() : base(RedPointType.RED_TYPE_VITALITYTASK)
        {

        }

        VitalityRewardSerializer activityTaskSerializer
        {
            get
            {
                if (_activityTaskSerializer == null)
                {
                    _activityTaskSerializer = API.Serial.GetSerializer<VitalityRewardSerializer>();
                }
                return _activityTaskSerializer;
            }
        }

        public override bool Init()
        {
            if (activityTaskSerializer != null)
            {
                ActivityBoxStateDic.Clear();
                var curId = 0;
                if (API.DataService.StateRunning<WorldTrendDataService>())
                {
                    WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                    if (worldTrendDataService != null)
                    {
                        curId = (int)worldTrendDataService.CurAgeId;
                    }
                }
                Dictionary<int, VitalityRewardInfo> value = activityTaskSerializer.GetData(curId);  //当前时代活力值对应的宝箱配置下标和对应累计
                VitalityRewardInfo[] all = activityTaskSerializer.GetData();

                if (value != null && value.Count > 0)
                {
                    VitalityRewardInfo taskInfo = null;
                    foreach (KeyValuePair<int, VitalityRewardInfo> kv in value)
                    {
                        taskInfo = kv.Value;
                        if (taskInfo != null)
                        {
                            StageItem stageItem = new StageItem(taskInfo.VitalityCount);
                            // Box indexes must be unique, since Dictionary.Add throws on a
                            // repeated key.
                            ActivityBoxStateDic.Add(taskInfo.Index, stageItem);
                        }
                    }
                }
            }
            OnActivityAwardChange();
            API.Role.BindProp("VitalityRecv", OnActivityAwardChange);
            API.Role.BindProp("VitalityValue", OnActivityChange);
            return true;
        }
        private void OnActivityChange()
        {
            Fresh();
        }

        /// <summary>
        /// Returns the positions of set bits, lowest first. For example, 13 (binary 1101) gives [0,
        /// 2, 3]. Bit 31 is checked too, so a negative value also lists 31.
        /// </summary>
        public List<int> ToBinaryBits(int integer)
        {
            List<int> cells = new List<int>();
            for (int i = 0; i <= 31; i++)
            {
                int v = 1 << i;
                if ((integer & v) == v)
                {
                    cells.Add(i);
                }
            }
            return cells;
        }

        private void OnActivityAwardChange()
        {
            // Each set bit position is treated as a claimed box index, and bits with no matching
            // box are skipped.
            List<int> get = ToBinaryBits(API.Role.ActivityAward);
            if (get != null && get.Count > 0)
            {
                for (int i = 0; i < get.Count; i++)
                {
                    if (ActivityBoxStateDic.ContainsKey(get[i]))
                    {
                        // Get is only ever set to true here, so a box stays claimed until Init
                        // rebuilds the dictionary.
                        ActivityBoxStateDic[get[i]].Get = true;
                    }
                }
            }
            Fresh();
        }

        private void Fresh()
        {
            var ControllerVaule = false;
            foreach (var stageItem in ActivityBoxStateDic)
            {
                // Update reads ActivityVaule afresh, so each Fresh reflects current vitality.
                // Boxes after the first CanGet are not updated in that pass.
                stageItem.Value.Update();
                if (stageItem.Value.stage == Stage.CanGet)
                {
                    ControllerVaule = true;
                    break;
                }
            }
            Value = ControllerVaule;
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("VitalityRecv", OnActivityAwardChange);
            API.Role.UnBindProp("VitalityValue", OnActivityChange);
        }

        enum Stage
        {
            HasGet,
            CanGet,
            CanNotGet
        }

        /// <summary>
        /// Holds the threshold Value and the claimed flag Get for one box. Update derives the
        /// stage: HasGet if claimed, else CanGet when ActivityVaule is at least Value (for example
        /// 120 against 100), else CanNotGet.
        /// </summary>
        class StageItem
        {
            public int Value;
            public bool Get;
            public StageItem(int value)
            {
                Value = value;
                stage = Stage.CanNotGet;
            }
            public Stage stage { get; private set; }
            public void Update()
            {
                if (Get)
                {
                    stage = Stage.HasGet;
                }
                else
                {
                    if (API.Role.ActivityVaule >= Value)
                    {
                        stage = Stage.CanGet;
                    }
                    else
                    {
                        stage = Stage.CanNotGet;
                    }
                }
            }
        }
    }
}
