/*
 * Holds one challenge march record: the challenge type, its state, its start time and the player
 * army UID. The constructor sets all four, and only code inside this class could change them
 * afterwards.
 */
namespace Civilization.GameLogic.Service
{
    public class ChallengeMarchData
    {
        public ChallengeMarchData(int chaType, ChallengeState state, long startTime, string plaArmyUID)
        {
            this.ChallengeType = chaType;
            this.ChallengeStartTime = startTime;
            this.ChallengeState = state;
            this.PlayerArmyUID = plaArmyUID;
        }

        public int ChallengeType { get; private set; }
        public long ChallengeStartTime { get; private set; }
        public string PlayerArmyUID { get; private set; }
        public ChallengeState ChallengeState { get; private set; }
    }
}
