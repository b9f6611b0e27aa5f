/*
 * Builds the row data for a list of armies, with an abstract base that exposes id, relation, end
 * time, name, highlight and status. One implementation wraps a MarchObject and the other an
 * ArmyPos. Several properties query ArmyInfoService on every read, so their values follow the
 * service's current state rather than a snapshot. ArmyPosArrData groups rows for one target
 * position and relation. It replaces a row that has the same id and name, and otherwise adds the
 * row and re-sorts so that non-march rows come before marches ordered by Distance.
 */
using System.Collections.Generic;
using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Civilization.GameLogic.UI
{
    public abstract class MainLeftArmyCellData
    {
       public abstract string uniqueId { get;}
       public abstract MarchInfo.Relation relation { get; }
       public abstract long endTime { get; }
       public abstract string armyName { get; }
       public abstract bool highlight { get; }
       public abstract ARMY_DYNAMIC_STATUS STATUS { get; }

       /// <summary>
       /// Falls back to the MainPanel_MarchName UI string when the id is empty, the hero serializer
       /// is unavailable or it has no entry for the id; otherwise the name is looked up under
       /// HeroSuit_ plus the hero's CharacterSuitID.
       /// </summary>
       public string GetHeroName(string generalId)
       {
           if (string.IsNullOrEmpty(generalId))
           {
               return API.Text.GetUIString("MainPanel_MarchName");
           }
           var serializer = API.Serial.GetSerializer<Lanuch.Serializer.HeroSerializer>();
           Lanuch.Serializer.HeroInfo heroinfo;
           if (serializer != null)
           {
               heroinfo = serializer.GetHeroInfoByHeroId(generalId);
               if (heroinfo != null)
               {
                   return API.Text.GetNameString("HeroSuit_" + heroinfo.CharacterSuitID);
               }
           }
           return API.Text.GetUIString("MainPanel_MarchName");
       }
    }

    public class MarchCellData : MainLeftArmyCellData
    {
        public MarchCellData(MarchObject source)
        {
            Source = source;
        }

        public MarchObject Source { get; private set; }

        public override ARMY_DYNAMIC_STATUS STATUS
        {
            get
            {
                // Only a return-purpose march is reported as returning; every other event type
                // reads as marching.
                if (Source.data.eventType == MarchType.PURPOSE_TYPE_RETURN)
                {
                    return ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN;
                }
                return ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH;
            }
        }

        public override bool highlight
        {
            get { return false; }
        }

        public override string armyName
        {
            get
            {
                if (string.IsNullOrEmpty(Source.data.strGeneralConfigID))
                {
                    return API.Text.GetUIString("MainPanel_MarchName");
                }

                return GetHeroName(Source.data.strGeneralConfigID);
            }
        }

        /// <summary>
        /// Read fresh on each access: 0 when ArmyInfoService or the army entry is missing, the
        /// service's PredictTime for a returning army, otherwise a time computed from the army's
        /// current Speed.
        /// </summary>
        public override long endTime
        {
            get
            {
                var ds = API.DataService.Get<ArmyInfoService>();
                if (ds != default)
                {
                    var armyinfo = ds.GetArmyInfoByUID(uniqueId);
                    if (armyinfo != default)
                    {
                        if (armyinfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN)
                        {
                            return armyinfo.PredictTime;
                        }
                        return CalculateArmyPredictTime(armyinfo.Speed);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Adds the travel time over the remaining path to the march's endTime; when points and
        /// times have equal length there is no untimed path left and endTime is returned unchanged.
        /// </summary>
        private long CalculateArmyPredictTime(float speed)
        {
            if (Source.data.points.Length == Source.data.times.Count)
            {
                return Source.data.endTime;
            }

            // Keeps the points from index times.Count - 1 onwards, so the last timed point starts
            // the path. E.g. 5 points and 2 times give an array of 4 holding points 1 to 4; with
            // no times all points are kept.
            var v2Array = new Vector2[Source.data.points.Length - Mathf.Max(Source.data.times.Count - 1, 0)];
            var index = 0;
            for (int i = 0; i < Source.data.points.Length; i++)
            {
                if (Source.data.times.Count - 1 <= i)
                {
                    v2Array[index++] = Source.data.points[i];
                }
            }

            return API.UITools.GetMarchTimeBySpeedAndPaths(v2Array, speed) + Source.data.endTime;
        }

        public override MarchInfo.Relation relation
        {
            get { return Source.data.relation; }
        }

        public override string uniqueId
        {
            get { return Source.data.uniqueId; }
        }
    }

    public class ArmyPosCellData : MainLeftArmyCellData
    {
        public ArmyPosCellData(ArmyPos source)
        {
            Source = source;
        }

        public ArmyPos Source { get; private set; }

        /// <summary>
        /// Falls back to ARMY_DYNAMIC_STATUS_NULL when the service is missing or has no army under
        /// this id.
        /// </summary>
        public override ARMY_DYNAMIC_STATUS STATUS
        {
            get
            {
                var ds = API.DataService.Get<ArmyInfoService>();
                if (ds != default)
                {
                    var armyinfo = ds.GetArmyInfoByUID(uniqueId);
                    if (armyinfo != default)
                    {
                        return armyinfo.GetMoveStatus();
                    }
                }
                return ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL;
            }
        }

        public override bool highlight
        {
            get { return Source.bHighlight; }
        }

        public override string armyName
        {
            get
            {
                // Both services must be running and both lookups must succeed for the hero suit
                // name to be used; any gap yields the default march name.
                if (!string.IsNullOrEmpty(Source.strArmyUID) && API.DataService.StateRunning<ArmyInfoService>())
                {
                    var armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(Source.strArmyUID);
                    if (armyInfo != null && API.DataService.StateRunning<GeneralInfoService>())
                    {
                        var generalInfo = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(armyInfo.generalUID);
                        if (generalInfo != null)
                        {
                            return API.Text.GetNameString("HeroSuit_" + generalInfo.nCharacterSuitID);
                        }
                    }
                }

                return API.Text.GetUIString("MainPanel_MarchName");
            }
        }

        public override long endTime
        {
            get { return Source.lEndTime; }
        }

        /// <summary>
        /// Position rows are always reported as the player's own.
        /// </summary>
        public override MarchInfo.Relation relation
        {
            get { return MarchInfo.Relation.REL_TYPE_MINE; }
        }

        public override string uniqueId
        {
            get { return Source.strArmyUID; }
        }
    }

    /// <summary>
    /// Collects the rows shown for one target position and relation.
    /// </summary>
    public class ArmyPosArrData
    {
        public ArmyPosArrData(Vector2 targetP, MarchInfo.Relation rela)
        {
            targetPos = targetP;
            relation = rela;
            leftArmyList = new List<MainLeftArmyCellData>();
        }
        
        public List<MainLeftArmyCellData> leftArmyList { get; private set; }
        public Vector2 targetPos { get; private set; }
        public MarchInfo.Relation relation { get; private set; }
        
        ~ArmyPosArrData()
        {
            if (leftArmyList != null)
            {
                leftArmyList.Clear();
                leftArmyList = null;
            }
        }
        
        /// <summary>
        /// A row with the same uniqueId and armyName replaces the existing one in place without
        /// re-sorting; any other row is appended and the whole list re-sorted with Sort.
        /// </summary>
        public void AddLeftArmyCellData(MainLeftArmyCellData data)
        {
            if (leftArmyList == null) return;
            for (int i = 0; i < leftArmyList.Count; i++)
            {
                if (leftArmyList[i].uniqueId == data.uniqueId && leftArmyList[i].armyName == data.armyName )
                {
                    leftArmyList[i] = data;
                    return;
                }
            }
            leftArmyList.Add(data);
            leftArmyList.Sort(Sort);
        }
        
        /// <summary>
        /// A row that is not a march counts as smaller than a march whichever side it is on; two
        /// such rows are equal; two marches are ordered by Distance, nearest first.
        /// </summary>
        private int Sort(MainLeftArmyCellData left,MainLeftArmyCellData right)
        {
            MarchCellData leftMarch = left as MarchCellData;
            MarchCellData rightMarch = right as MarchCellData;
            var rn = rightMarch == null ? -1 : 1;
            var ln = leftMarch == null ? -1 : 1;
            if (rn == -1) return ln == -1 ? 0 : 1;
            if (ln == -1) return -1;
            return leftMarch.Source.Distance.CompareTo(rightMarch.Source.Distance);
        }

        public int GetCount()
        {
            if (leftArmyList == null) return 0;
            return leftArmyList.Count;
        }
        
    }
}
