/*
 * Holds one alliance row. AllianceDataVirTable.on_table_add fills it from consecutive columns in a
 * fixed order, reading nMaxMember tenth rather than in declaration order.
 */
namespace Civilization.GameLogic.UI
{
    public class AllianceData
    {
        public int nRandVal;
        public string strGuildName;
        public string strCaptainName;
        public int nCurMember;
        public int nMaxMember;
        public int nGuildLevel;
        public int nInfluence;
        public int nJoinLevel;
        public int nAncientCountry;
        public int nRequested;
        public int PlayerApplyLv;
        public int CloseDiplomacy;
        public int nLeaderLv;
    }
}
