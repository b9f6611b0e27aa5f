/*
 * Fills one row of a scrolling arena ranking list from an ArenaPlayerData record and reports
 * clicks on the row's portrait. Init looks up the child widgets by path once and wires the head
 * button. SetData then writes rank, rank change, portrait, name, guild, the two recent win counts,
 * score and a self marker, skipping any widget that was not found. Destroy unhooks the button and
 * drops the references, and a portrait click bubbles an event that carries the player name.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{

	public class BattleArenaStageScrollItem:ScrollCellBase
	{
		/// <summary>
		/// Event id raised by HeadBtnClick; the listener finds the clicked player's name as the
		/// first string in the event's VarStore.
		/// </summary>
		public const int BattleArenaStageScrollItemHeadClickEvent = 20003;
		
		private CText mRankText;
		private CImage mStateImage;
		private CText mStateText;
		private CText mPlayerName;
		private CText mAlliance;
		private GameObject mAllianceObj;
		private CText mYesterday;
		private CText mBeforeYesterday;
		private CText mScore;
		private CImage mImgSelf;
		
		private CImage mImage;
		
		private CButton mHeadBtn;
		
		public BattleArenaStageScrollItem()
		{
		}
		
		public override void Init()
		{
			mImgSelf = GetChild<CImage>("imgSelf");
			mRankText = GetChild<CText>("Rank/Text");
			mStateImage = GetChild<CImage>("State");
			mStateText = GetChild<CText>("State/Text");
			mPlayerName = GetChild<CText>("Name/Text");
			mAlliance = GetChild<CText>("Alliance/Text");
			mAllianceObj = GetChild("Alliance");
			mYesterday = GetChild<CText>("MilitaryExploits/txtYesterday");
			mBeforeYesterday = GetChild<CText>("MilitaryExploits/txtBeforeYesterday");
			mScore = GetChild<CText>("Score/txtScore");
			
			mImage = GetChild<CImage>("Head/HeadMask/Hero");
			
			mHeadBtn = GetChild<CButton>("Head");
			if(mHeadBtn != null)
			{
				mHeadBtn.onClick.AddListener(HeadBtnClick);
			}
		}
		
		/// <summary>
		/// Values that are not ArenaPlayerData still reach base.SetData but leave every widget as
		/// it was; HeadBtnClick later reads the row's data back through GetData.
		/// </summary>
		public override void SetData(object value)
		{
			base.SetData(value);
			ArenaPlayerData data = value as ArenaPlayerData;
			if(data!=null)
			{
				if(mRankText!=null)
				{
					mRankText.text = data.Rank.ToString();
				}
				// The sign of DeltaRank picks the arrow: positive shows the up sprite with the
				// amount, negative shows the down sprite with Mathf.Abs (so -3 is shown as 3), and
				// zero hides the State image, whose child text goes with it.
				if(data.DeltaRank > 0)
				{
					if(mStateImage != null)
					{
						mStateImage.gameObject.SetActive(true);
						mStateImage.ChangeSprite("UI_BattleArena_Up");
					}
					if(mStateText != null)
					{
						mStateText.text = API.Text.GetUIString("BattleArenaPanel001",data.DeltaRank); 
					}
					
				}
				else if(data.DeltaRank < 0)
				{
					if(mStateImage != null)
					{
						mStateImage.gameObject.SetActive(true);
						mStateImage.ChangeSprite("UI_BattleArena_Down");
					}
					if(mStateText != null)
					{
						mStateText.text = API.Text.GetUIString("BattleArenaPanel002",Mathf.Abs(data.DeltaRank)); 
					}
				}
				else
				{
					if(mStateImage != null)
					{
						mStateImage.gameObject.SetActive(false);
					}
				}
				
				if(mImage != null)
				{
					API.UITools.SetPortrait(mImage,data.PhotoID);
				}
				
				if(mPlayerName!=null)
				{
					// NPC names are localisation keys looked up through GetUIString, while player
					// names are shown exactly as stored.
					if(data.DType ==DataType.NPC)
					{
						mPlayerName.text = API.Text.GetUIString(data.PlayerName);
					}
					else
					{
						mPlayerName.text = data.PlayerName;
					}
				}
				
				if(mAlliance!=null)
				{
					mAlliance.text = data.GuildName;
				}
				// The whole alliance group is hidden when the guild name is null or empty, so rows
				// without a guild show no empty label.
				if(mAllianceObj!=null)
				{
					if(!string.IsNullOrEmpty(data.GuildName))
					{
						mAllianceObj.gameObject.SetActive(true);
					}
					else
					{
						mAllianceObj.gameObject.SetActive(false);
					}
				}
				
				if(mYesterday != null)
				{
					mYesterday.text = API.Text.GetUIString("UI_BattleArena_08",data.YestodayWinNum);
				}
				if(mBeforeYesterday!=null)
				{
					mBeforeYesterday.text = API.Text.GetUIString("UI_BattleArena_09",data.BeforeYestodayWinNum);
				}
				if(mScore!=null)
				{
					mScore.text = data.Score.ToString();
				}
				if(mImgSelf!=null)
				{
					mImgSelf.gameObject.SetActive(data.BSelf);
				}
				
			}
		}
		
		public override void Destroy ()
		{
			mImgSelf = null;
			mImage = null;
			
			mRankText = null;
			mStateImage = null;
			mStateText = null;
			mPlayerName = null;
			mAlliance = null;
			mAllianceObj = null;
			mYesterday = null;
			mBeforeYesterday = null;
			mScore = null;
			
			if(mHeadBtn!=null)
			{
				mHeadBtn.onClick.RemoveListener(HeadBtnClick);
				mHeadBtn = null;
			}
			
			base.Destroy();
		}
		
		/// <summary>
		/// Only rows of type DataType.PLAYER raise the event; NPC rows and rows without
		/// ArenaPlayerData ignore the click.
		/// </summary>
		void HeadBtnClick()
		{
			ArenaPlayerData data = GetData() as ArenaPlayerData;
			if(data!=null && data.DType == DataType.PLAYER)
			{
				VarStore store = VarStore.CreateVarStore();
				store.AddString(data.PlayerName);
				BubbleEvent evt = new BubbleEvent(BattleArenaStageScrollItemHeadClickEvent,store);
				DispatchEvent(evt);
			}
		}
	}
}
