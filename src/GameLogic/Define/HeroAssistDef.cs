namespace Civilization.GameLogic.Define
{
	/// <summary>
	/// Enums for hero assist jobs, officer posts and state.
	/// </summary>
	public class HeroAssistDef
	{
		public enum AssistJobType
		{
			AJT_NONE     = 0,
			AJT_OFFICER  = 1,
			AJT_MERCHANT = 2,
			AJT_EXPLORER = 3,
			/// <summary>
			/// AJT_MAX marks the end of the range and is not a real job. Valid jobs run from 1 to
			/// 3.
			/// </summary>
			AJT_MAX	     = 4
		};
		public enum OfficerType
		{
			OT_NONE = 0,
			OT_WARCRAFT = 1,
			OT_PERSONNEL = 2,
			OT_TALLAGE = 3,
			OT_FARMING = 4,
			OT_FORESTRY = 5,
			OT_MINING = 6,
			OT_QUARRYING = 7,
			OT_ARMY = 8,
			OT_BUILDDESIGN = 9,
			OT_STATUE = 10,
			OT_HEROTRAINER = 11,
			/// <summary>
			/// OT_MAX marks the end of the range. Real officer posts run from 1 to 11.
			/// </summary>
			OT_MAX = 12
		};
		public enum SumState
		{
			SS_NONE = 0,
			SS_TEAM = 1,
			SS_TAKEOFFICE = 2,
			/// <summary>
			/// SS_MAX marks the end of the range and is not a real state.
			/// </summary>
			SS_MAX = 3
		};
		/// <summary>
		/// Tab the assist learn panel opens on; the panel starts on the officer job.
		/// </summary>
		public enum AssistTabType
		{
			NormalOffice = AssistJobType.AJT_OFFICER,
		};
		public HeroAssistDef()
		{
		}
	}
}
