/*
 * Reads each rank challenge row into a RankChallengeData and lets callers look a row up by
 * challenge type. SetData fills fourteen private-set properties in row order, and RankChaLv
 * derives a level enum from Difficult. HasChallenge and GetRankChallengeData both scan the loaded
 * list for the first row whose type matches.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.ServerData
{
	/// <summary>
	/// 服务器数据 
	/// </summary>
	public class RankChallengeData
	{
		public RankChallengeData()
		{

		}

        public  int ChallengeType
        {
            get;
            private set;
        }
        public int ChallengeCount
        { 
            get;
            private set;
        }
        public int TotalChallengeCount
        { 
            get;
            private set;
        }
        public int Difficult
        { 
            get;
            private set;
        }
        public int TotalArmyCount
        { 
            get;
            private set;
        }
        public int ArmyCount
        { 
            get;
            private set;
        }
        public string PlayerArmyUID
        { 
            get;
            private set;
        }
        public int NPCArmyID
        { 
            get;
            private set;
        }
        public long ChallengeStartTime
        { 
            get;
            private set;
        }
        public ChallengeState ChallengeState
        { 
            get;
            private set;
        }
        public int ChallengeResult
        { 
            get;
            private set;
        }
        public int ChallengeTaskCount
        { 
            get;
            private set;
        }
        public int CityType
        { 
            get;
            private set;
        }
        public int NPCGroupID
        { 
            get;
            private set;
        }

		/// <summary>
		/// 排行挑战的关卡信息 
		/// </summary>
		public DRankChaLevel RankChaLv
		{
			get
			{
				// Only the exact difficulties 50, 60, 70 and 80 map to a level; any other value,
				// such as 0 before SetData or 65, yields DRankChaLevel.None.
				switch( Difficult )
				{
					case 50: return DRankChaLevel.Lv50;
					case 60: return DRankChaLevel.Lv60;
					case 70: return DRankChaLevel.Lv70;
					case 80: return DRankChaLevel.Lv80;
				}
				return DRankChaLevel.None;
			}
		}
		public void SetData(VarStore varStore)
		{
			if( varStore != null)
			{
				// Rewinds the cursor so the reads below start at column 0. The reads are
				// positional, so one missing, extra or wrongly typed read shifts every property
				// after it.
				varStore.Position = 0 ;
                
                ChallengeType = varStore.GetInt();
                ChallengeCount = varStore.GetInt();
                TotalChallengeCount = varStore.GetInt();
                Difficult = varStore.GetInt();
                TotalArmyCount = varStore.GetInt();
                ArmyCount  = varStore.GetInt();
                // PlayerArmyUID is the only string column, at position 6, and ChallengeStartTime
                // at position 8 is the only 64-bit one.
                PlayerArmyUID  = varStore.GetString();
                NPCArmyID = varStore.GetInt();
                ChallengeStartTime = varStore.GetInt64();
                // The int is cast to ChallengeState without any validation.
                ChallengeState = (ChallengeState)varStore.GetInt();
                ChallengeResult = varStore.GetInt();
                ChallengeTaskCount =  varStore.GetInt();
                CityType = varStore.GetInt();
                NPCGroupID = varStore.GetInt();
			}
		}

	}
	
	// 排行VO记录 
	public class RankChallengeRecord : Record<RankChallengeData>
	{		
		public RankChallengeRecord():base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_RANK_CHALLENGE_REC)
		{ 

		}
		public bool HasChallenge( int ChallengeType )
		{
			// Returns true on the first non-null row whose ChallengeType equals the argument, and
			// false when Data is null, empty or holds no match; the answer equals testing
			// GetRankChallengeData for null.
			if( Data != null )
			{
				RankChallengeData challengeData = null;
				for(int nIdx = 0 ;nIdx < Data.Count;nIdx ++)
				{
					challengeData = Data[nIdx];
					if( challengeData != null 
					&& challengeData.ChallengeType == ChallengeType)
					{
						return true ;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 获取挑战信息
		/// </summary>
		/// <param name="ChallengeType"></param>
		public RankChallengeData GetRankChallengeData( int ChallengeType )
		{
			// Uses the same scan as HasChallenge but returns the first matching row itself, or
			// null when Data is null or nothing matches.
			if( Data != null )
			{
				RankChallengeData challengeData = null;
				for(int nIdx = 0 ;nIdx < Data.Count;nIdx ++)
				{
					challengeData = Data[nIdx];
					if( challengeData != null 
					&& challengeData.ChallengeType == ChallengeType)
					{
						return challengeData;
					}
				}
			}
			return null;
		}
		
		protected override void ReadItemData(int row, RankChallengeData item, VarStore varStore)
		{
			// A null item is left unfilled.
			if( item != null)
				item.SetData( varStore );
		}
	}
}
