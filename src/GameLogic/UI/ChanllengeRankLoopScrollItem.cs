/*
 * Displays one player row in the challenge ranking list. Init binds the child texts and the
 * background button, and SetData fills them from a ChallengeRankInfo. A click bubbles the row's
 * data with event id 2001, which ChallengeRankPanel listens for on its scroll.
 */
using Civilization.GameLogic.Rank;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI;
using UnityEngine.UI.Extends;


namespace Civilization.GameLogic.UI
{
	public class ChanllengeRankLoopScrollItem:ScrollCellBase
	{
		private CText mTextRankID;
		private CText mTextName;
		private CText mTextGrade;
		private CText mTextLevel;
		private CText mTextNobility;
		private CText mTextNumber;
		private Button mButton;
		public const int ChanllengeRankLoopScrollItem_ChoosePersonal = 2001;
        private NobilityConfSerializer _mNobilitySer;
        /// <summary>
        /// Fetched on first use and cached, since only the nobility column needs it.
        /// </summary>
        private NobilityConfSerializer mNobilitySer
        {
            get
            {
                if (_mNobilitySer == null)
                {
                    _mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();
                }
                return _mNobilitySer;
            }
        }
		public override void Init()
		{
			mTextRankID = GetChild<CText>("RankID");
			mTextName = GetChild<CText>("imgPlayer/txt");
			mTextGrade = GetChild<CText>("txtAlliance");
			mTextLevel = GetChild<CText>("level");
			mTextNobility = GetChild<CText>("nobility");
			mTextNumber = GetChild<CText>("number");
			mButton = GetChild<Button>("bg");
			mButton.onClick.AddListener(OnClick);
		}
		private void OnClick()
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddObject(GetData());
			BubbleEvent b = new BubbleEvent(ChanllengeRankLoopScrollItem_ChoosePersonal,var);
			DispatchEvent(b);
		}

		public override void Destroy()
		{
			base.Destroy();
			mTextRankID = null;
			mTextName = null;
			mTextGrade = null;
			mTextLevel = null;
			mTextNobility = null;
			mTextNumber = null;
		}

		/// <summary>
		/// Null or non-ChallengeRankInfo data leaves every text as it was; each text is written
		/// only if Init found its child.
		/// </summary>
		public override void SetData(object obj)
		{
			base.SetData(obj);
			var data = obj as ChallengeRankInfo;
			if (data == null)
			{
				return;
			}
			if (mTextRankID != null)
			{
				mTextRankID.text = data.nRankID.ToString();
			}
			if (mTextName != null)
			{
				mTextName.text = data.strName;
			}
			if (mTextNobility != null)
			{
				// Uses the same decoding as the panel's own row: even n shows the Name of config
				// id n/2, and odd n shows the HonourName of id (n+1)/2. For example, 5 gives the
				// HonourName of id 3 and 6 gives the Name of id 3, while a missing id leaves the
				// text untouched.
				int nNobility = 0;
				if (data.nNobility%2 == 0)
				{
					nNobility = data.nNobility / 2;
					NobilityConfInfo nbi = mNobilitySer.GetNobilityInfoById(nNobility);
					if (nbi != null)
					{
						mTextNobility.text = API.Text.GetUIString(nbi.Name);
					}
				}
				else
				{
					nNobility = (data.nNobility + 1) / 2;
					NobilityConfInfo nbi = mNobilitySer.GetNobilityInfoById(nNobility);
					if (nbi != null)
					{
						mTextNobility.text = API.Text.GetUIString(nbi.HonourName);
					}
				}
			}
			if (mTextLevel != null)
			{
				mTextLevel.text = data.nLevel.ToString();
			}
			if (mTextGrade != null)
			{
				mTextGrade.text = data.strAlliance;
			}
			if (mTextNumber != null)
			{
				mTextNumber.text = data.nCount.ToString();
			}
		}

	}
}
