/*
 * Plain data holder for an alliance's summary: names, level, member and experience counts, various
 * counters and settings. It has no behaviour.
 */
namespace Civilization.GameLogic.Service
{
    public class AllianceInfo
    {
        public string Name;
        public string shortName;
        public string LeaderName;
        public int Level;
        public int CurrentNum;
        public int MaxNum;
        public long CurrentExp;
        public long MaxExp;
        public string Notice;
        public int ApplyNum;
        public int UnderLeaderTrans;
        public int DiplomacyApplyNum;
        public int State;
        public int CityCount;
        /// <summary>
        /// These four fields start at -1 instead of the int default 0. A field that was never
        /// assigned can therefore be told apart from one assigned 0.
        /// </summary>
        public int ColorId = -1;
        public int PlayerApplyLv = -1;
        public int CloseDiplomacy = -1;
        public int AncientCountry = -1;
        public int Region;
        public int AllianceOrderAmount;
    }
}
