/*
 * Splits one set of tip rows between two RedeployTipsListSubUI panels, where the second panel sits
 * inside the first one's Layout child. ShowInfo sends unflagged rows to the outer panel and rows
 * with bShowByAnotherSide to the nested one. Each panel is opened with its rows, or closed when it
 * gets none.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
namespace Civilization.GameLogic.UI
{
	public class RedeployTipsManager
	{
		private RedeployTipsListSubUI mRedeployTipsListSubUI_L;
		private RedeployTipsListSubUI mRedeployTipsListSubUI_R;
		private GameObject mParentGo;
		private RedeployTipsSerializer tipsSer;
		/// <summary>
		/// A panel whose path is not found stays null, and ShowInfo and Clear both check for that.
		/// </summary>
		public RedeployTipsManager(GameObject parentGo,RedeployTipsSerializer ser)
		{
			tipsSer = ser;
			mParentGo = parentGo;
			if (parentGo != null) {
				GameObject tipsRoot = API.UITools.GetChild ("RedeployTipsListSubUIR/Layout/RedeployTipsListSubUIL", parentGo);
				if (tipsRoot != null) {
					mRedeployTipsListSubUI_L = new RedeployTipsListSubUI (tipsRoot);
				}
				GameObject tipsRoot_r = API.UITools.GetChild ("RedeployTipsListSubUIR", parentGo);
				if (tipsRoot_r != null) {
					mRedeployTipsListSubUI_R = new RedeployTipsListSubUI (tipsRoot_r);
				}
			}
		}
		/// <summary>
		/// Null entries are dropped. The outer panel aligns to the parent's RectTransform and the
		/// nested panel to the outer panel's. The nested panel is opened or closed only when both
		/// panels exist.
		/// </summary>
		public void ShowInfo( List<TipsInfo> tipValueList)
		{
			List<TipsInfo> tipInfoListToL = new List<TipsInfo> ();
			List<TipsInfo> tipInfoListToR = new List<TipsInfo> ();
			if (tipValueList != null && tipValueList.Count > 0) {
				for (int i = 0; i < tipValueList.Count; i++) {
					if(tipValueList[i] == null)
					{
						continue;
					}
					if (!tipValueList [i].bShowByAnotherSide)
					{
						tipInfoListToL.Add(tipValueList[i]);
					}
					else
					{
						tipInfoListToR.Add(tipValueList[i]);
					}
				}
			}
			if (mRedeployTipsListSubUI_R != null && tipInfoListToL != null && tipInfoListToL.Count > 0  && mParentGo != null) {
				VarStore varStore = VarStore.CreateVarStore ();
				varStore.AddObject (tipInfoListToL);
				varStore.AddObject (mParentGo.GetComponent<RectTransform>());
				mRedeployTipsListSubUI_R.Open (varStore);
			} else if (mRedeployTipsListSubUI_R != null) {
				mRedeployTipsListSubUI_R.Close ();
			}

			if (mRedeployTipsListSubUI_R != null && mRedeployTipsListSubUI_L != null) {
				if (tipInfoListToR.Count > 0) {
					VarStore varStore = VarStore.CreateVarStore ();
					varStore.AddObject (tipInfoListToR);
					varStore.AddObject (mRedeployTipsListSubUI_R.GetComponent<RectTransform>());
					mRedeployTipsListSubUI_L.Open (varStore);
				} else {
					mRedeployTipsListSubUI_L.Close ();
				}
			}
		}
		public void Destroy()
		{
			Clear ();
		}
		/// <summary>
		/// Closes both panels rather than destroying them, so a later ShowInfo can open them again.
		/// </summary>
		public void Clear()
		{
			if (mRedeployTipsListSubUI_L != null) {
				mRedeployTipsListSubUI_L.Close ();
			}
			if (mRedeployTipsListSubUI_R != null) {
				mRedeployTipsListSubUI_R.Close ();
			}
		}
	}
}
