/*
 * Displays one alliance row in a looping rank list. Init binds the child widgets once, and SetData
 * fills them from an AllianceRankInfoBase. A click on the background bubbles the row's data up
 * with event id 3001. Pressing the force field shows a sized tooltip holding the state name parsed
 * from the region name. The AllianceService is resolved on first use and cached, and Destroy
 * removes the two listeners Init added.
 */
using Civilization.GameLogic.Service;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
	public class AllianceLoopScrollItem : ScrollCellBase 
	{
		public const int ChooseAllianceLoopScrol_ChooseAlliance = 3001;
		private CText mTextRankID;
		private CText mTextName;

		private CText mTextGrade;
		private CText mTextLevel;
		private CText mTextCity;

		private CText mTextMember;
		private CText mTextExploit;
		private CText mTextForce;
		private NobilityConfSerializer mNobilitySer;
		private CPressButton CPress;
		private Button mButton;
		private GameObject mObjDesc;
		private CText mTextDesc;
		private RectTransform mRectObjDesc;
		private RectTransform mRectTextDesc;
		private AllianceService _service;
		/// <summary>
		/// Resolved from API.DataService on first access and kept in _service, so cells that never
		/// press or fill the force column never look it up.
		/// </summary>
		private AllianceService service
		{
			get
			{
				if(_service == null)
				{
					_service = API.DataService.Get<AllianceService>();
				}
				return _service;
			}
		}
		/// <summary>
		/// Must run before SetData or OnPress, because both rely on the widget references cached
		/// here; the two listeners added here are removed again in Destroy.
		/// </summary>
		public override void Init()
		{
            mTextRankID = GetChild<CText>("RankID");
            mTextName = GetChild<CText>("Alliance");
            mTextGrade = GetChild<CText>("grade");
            mTextLevel = GetChild<CText>("level");
            mTextCity = GetChild<CText>("city");
            mTextMember = GetChild<CText>("member");
            mTextExploit = GetChild<CText>("exploit");

            mTextForce = GetChild<CText>("force");

            mNobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();
            mButton = GetChild<Button>("bg");
			mButton.onClick.AddListener(OnClick);

			CPress = GetChild<CPressButton>("force");
			CPress.onPress.AddListener(OnPress);


			mObjDesc = GetChild("defend");
			mRectObjDesc = mObjDesc.GetComponent<RectTransform>();
			mTextDesc = GetChild<CText>("defend/Desc");
			mRectTextDesc = mTextDesc.GetComponent<RectTransform>();
		}

		/// <summary>
		/// arg0 is the press state: true sets the text, resizes and shows the tooltip, while false
		/// only sets the text and hides it without resizing.
		/// </summary>
		private void OnPress(bool arg0)
		{
			AllianceRankInfoBase data = GetData() as AllianceRankInfoBase;
			if (data != null)
			{
				string targetStr = service.parseStateName(data.strRegionName);
				if (mTextDesc != null)
				{
					mTextDesc.text = targetStr;
				}
				if (arg0 == true)
				{
					// Width is 13 units per counted character for the text, plus 22 of padding for
					// the frame; a length of 6 gives a text width of 78 and a frame width of 100.
					int num = API.UITools.GetStrLength(targetStr);
					mRectObjDesc.anchoredPosition3D = new Vector2(-200, -30);
					mRectObjDesc.sizeDelta = new Vector2((num * 13) + 22, 60);
					mRectTextDesc.anchoredPosition3D = new Vector2(-10, -30);
					mRectTextDesc.sizeDelta = new Vector2(num * 13, 60);
				}
				if (mObjDesc != null)
				{
					mObjDesc.SetActive(arg0);
				}
			}
		}

		/// <summary>
		/// Wraps the cell's current data in a VarStore as object 0, so whoever listens for event
		/// 3001 can read the chosen row back out of the bubbled event.
		/// </summary>
		private void OnClick()
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddObject(GetData());
			BubbleEvent b = new BubbleEvent(ChooseAllianceLoopScrol_ChooseAlliance,var);
			DispatchEvent(b);
		}

		public override void Destroy()
		{
			base.Destroy();
			mTextRankID = null;
			mTextName = null;
			mTextGrade = null;
			mTextLevel = null;
			mTextCity = null;
			mTextMember = null;
			mTextExploit = null;

			if (mButton != null)
			{
				mButton.onClick.RemoveListener(OnClick);
				mButton = null;
			}

			if (CPress != null)
			{
				CPress.onPress.RemoveListener(OnPress);
				CPress = null;
			}
		}

		/// <summary>
		/// Null or non-AllianceRankInfoBase data leaves the widgets showing whatever the previous
		/// row set; each widget is written only if Init found its child.
		/// </summary>
		public override void SetData(object obj)
		{
			base.SetData(obj);
			var data = obj as AllianceRankInfoBase;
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
			if (mTextGrade != null)
			{
				string gradeStr = string.Empty;
				gradeStr = API.UITools.GetContryLevel(data.nRankNobility);
				mTextGrade.text = gradeStr;
			}
			if (mTextForce != null)
			{
				// The force column shows the unite score when the new treasure mode applies, and
				// otherwise the city name parsed from the row's region name.
				if (API.GameFunc.IsHaveNewTreasureModeWithCivilization()) 
				{
					mTextForce.text = data.nUniteScore.ToString();
				}
				else
				{
					string targetStr = service.parseCityName(data.strRegionName);
					mTextForce.text = targetStr;
				}
			}
			if (mTextLevel != null)
			{
				mTextLevel.text = data.nLevel.ToString();
			}
			if (mTextCity != null)
			{
				mTextCity.text = data.nCityCounts.ToString();
			}
			if (mTextMember != null)
			{
                mTextMember.text = data.nMember.ToString();
			}
			if (mTextExploit != null)
			{
                mTextExploit.text = API.Tools.CurrencyToString(data.nExploit, false);
			}
		}
	}
}
