/*
 * Renders one city row in a scroll list and turns its two button clicks into UI events for the
 * list's owner. Init binds the child text and button widgets. SetData fills in the name, the type
 * and an "(x,y)" position from a CityItemCellData, so X 12 and Y 34 shows "(12,34)". Both click
 * handlers read that same data back through GetData, and a cell with no CityItemCellData bound
 * sends nothing.
 */
namespace Civilization.GameLogic.UI
{
	using UnityEngine.UI.Extends;
	using UnityEngine.UI;
	using UnityEngine;
	using Core.Interface;
	using Core.Var;
	using Core.Event;
	using Scene.World;
	using Core.Net;
	using Service;
	using Launch.Event;
	using Civilization.GameLogic.Define;
	using Define;

	using static Civilization.GameLogic.API;
	public class CityItemCell : ScrollCellBase
	{
		/// <summary>
		/// These are the event ids of the dispatched UIEvent, and each id has its own payload
		/// order: JumpTo carries the X int then the Y int, while SetMainCity carries the city type
		/// int then the UID string.
		/// </summary>
		public const int JumpTo = 10001;
		public const int SetMainCity = 10002;

		CText mCityName;
		CText mCityType;
		CText mCityPos;
		CButton mJumpToBtn;
		CButton mSetMainCityBtn;
		public CityItemCell()
		{

		}

		public override void Init()
		{
			mCityName = this.GetChild<CText>("CityName");
			mCityType = this.GetChild<CText>("CityType");
			mCityPos = this.GetChild<CText>("Pos/Pos");

			mJumpToBtn = this.GetChild<CButton>("JumpTo");
			mJumpToBtn.onClick.AddListener(OnJumpToPosHandler);

			mSetMainCityBtn = this.GetChild<CButton>("SetMainCity");
			mSetMainCityBtn.onClick.AddListener(OnSetMainCityHandler);
		}

		void OnSetMainCityHandler()
		{
			CityItemCellData data = GetData() as CityItemCellData;
			if (data != null)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddInt(data.nCityType);
				var.AddString(data.CityUID);
				DispatchEvent(new UIEvent(SetMainCity, var));
			}
		}

		void OnJumpToPosHandler()
		{
			CityItemCellData data = GetData() as CityItemCellData;
			if (data != null)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddInt(data.CityPosX);
				var.AddInt(data.CityPosY);
				DispatchEvent(new UIEvent(JumpTo, var));
			}
		}

		public override void SetData(object value)
		{
			base.SetData(value);
			CityItemCellData data = value as CityItemCellData;
			if (data != null)
			{
				mCityName.text = data.CityName;
				mCityType.text = data.CityType;
				mCityPos.text = API.StringHelper.StringBuilder("(", data.CityPosX, ",", data.CityPosY, ")");
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
