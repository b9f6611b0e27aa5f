/*
 * Reads the challenge record into NewFormationChallengeData rows. ReadItemData hands each row's
 * store to SetData, which reads twelve columns in a fixed order. HasChallenge and
 * GetNewFormationChallengeData both scan the current rows by challenge type; HasChallenge is true
 * exactly when the getter would return a row.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One challenge of "challenge_rec_new", laid out as the ranked challenge rows with the army type and the cleared flag after them.
    /// </summary>
    public class NewFormationChallengeData
    {
        public int ChallengeType { get; private set; }
        public int ChallengeCount { get; private set; }
        public int TotalChallengeCount { get; private set; }
        public int Difficult { get; private set; }
        public int TotalArmyCount { get; private set; }
        public int ArmyCount { get; private set; }
        public string PlayerArmyUID { get; private set; }
        public int NPCArmyID { get; private set; }
        public long ChallengeStartTime { get; private set; }
        public ChallengeState ChallengeState { get; private set; }
        public int ArmyType { get; private set; }
        public int IsClearance { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound and every column is read in sequence, so inserting or
            // reordering a read shifts every value after it.
            varStore.Position = 0;
            ChallengeType = varStore.GetInt();
            ChallengeCount = varStore.GetInt();
            TotalChallengeCount = varStore.GetInt();
            Difficult = varStore.GetInt();
            TotalArmyCount = varStore.GetInt();
            ArmyCount = varStore.GetInt();
            PlayerArmyUID = varStore.GetString();
            NPCArmyID = varStore.GetInt();
            // The start time is the only 64-bit column; reading it as a 32-bit int would misalign
            // every column after it.
            ChallengeStartTime = varStore.GetInt64();
            // The int is cast to ChallengeState without checking it against the enum's named
            // values.
            ChallengeState = (ChallengeState)varStore.GetInt();
            ArmyType = varStore.GetInt();
            // The cleared flag is kept as a raw int rather than converted to a bool.
            IsClearance = varStore.GetInt();
        }
    }

    public class NewFormationChallengeRecord : Record<NewFormationChallengeData>
    {
        public NewFormationChallengeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_NEW_CHALLENGE_REC)
        {
        }

        protected override void ReadItemData(int row, NewFormationChallengeData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// True when a row has this challenge type.
        /// </summary>
        public bool HasChallenge(int challengeType)
        {
            // Null rows are skipped; any row with the type makes the result true, however many
            // rows share it.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ChallengeType == challengeType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first row of this challenge type, or null.
        /// </summary>
        public NewFormationChallengeData GetNewFormationChallengeData(int challengeType)
        {
            // With several rows of the same type, the one earliest in the record is returned.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ChallengeType == challengeType)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}
