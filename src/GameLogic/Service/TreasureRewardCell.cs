/*
 * A scroll-list cell that shows one reward item under an anchor. Init looks up the percent label
 * and the item anchor. SetData shows or hides the label, then starts an async load of the prop
 * item prefab, packing the cell data into a VarStore for the callback. OnLoadPropItem swaps any
 * earlier item for a new clone under the anchor and fills it with the data's ID and count. Init
 * must run before SetData, because the callback returns early when the anchor is null.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.Service {
	public class TreasureRewardCell : ScrollCellBase {

		private CText mPrecentRemind;

		private Transform mItemPosTrans;
		private PropItemBase mPropItem;
		public TreasureRewardCell() {

		}

		public override void Init() {
			mPrecentRemind = GetChild<CText>("PercentRemind");
			mItemPosTrans = (GetChild("ItemPos")).transform;
		}

		public override void Destroy() {
			if (mPropItem != null) {
				mPropItem.Destroy();
				mPropItem = null;
			}
			base.Destroy();
		}

		public override void SetData(object value) {
			base.SetData(value);
			TreasureRewardCellData xValue = value as TreasureRewardCellData;
			if (xValue == null) {
				Launch.Helpers.LogHelper.LogError("TreasureRewardCellData is NULL");
				return;
			}

			if (mPrecentRemind != null) {
				mPrecentRemind.gameObject.SetActive(xValue.showRewardPercent);
			}

			var stackVarible = VarStore.CreateVarStore();
			// The data travels with this load instead of being read from a field later, so each
			// callback fills its item with the values from its own SetData call.
			stackVarible.AddObject(xValue);
			Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem, stackVarible);
		}

		private void OnLoadPropItem(UnityEngine.Object oAsset, string strFileName, VarStore varStore) {
			var xGameObject = oAsset as GameObject;
			if (xGameObject == null || varStore == null  || mItemPosTrans == null) {
				return;
			}

			// The item from an earlier load is torn down and its GameObject destroyed, so a reused
			// cell keeps only one item.
			if (mPropItem != null) {
				var xOldObject = mPropItem.gameObject;
				mPropItem.Destroy();
				mPropItem = null;
				GameObject.Destroy(xOldObject);
			}
			var xCloneObject = GameObject.Instantiate(xGameObject);
			var xRectTransform = xCloneObject.GetComponent<RectTransform>();
			if (xRectTransform != null) {
				xRectTransform.SetParent(mItemPosTrans.transform);
				xRectTransform.anchoredPosition3D = Vector3.zero;
				xRectTransform.localScale = Vector3.one;
				mPropItem = xCloneObject.AddComponent<PropItemBase>();
				mPropItem.Init(null);
				var xValue = varStore.GetObject(0) as TreasureRewardCellData;
				if (xValue != null) {
					mPropItem.SetData(xValue.strID, xValue.count);
				}
			}
		}
	}

	public class TreasureRewardCellData {
		public string strID;
		public int count;
		public bool showRewardPercent;
		/// <summary>
		/// Because p defaults to false, the percent label stays hidden unless a caller asks for it.
		/// </summary>
		public TreasureRewardCellData(string id, int c, bool p = false) {
			strID = id;
			count = c;
			showRewardPercent = p;
		}
	}

}
