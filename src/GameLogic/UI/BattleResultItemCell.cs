/*
 * Shows one hero's experience gain in a battle result. SetData sets the experience bar, the "+N"
 * gain label and the portrait from a BattleResultItemCellData. The bar is capped at MaxExp and
 * left empty when MaxExp is 0.
 */
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// Item渲染处理器
	/// </summary>
	public class BattleResultItemCell : ScrollCellBase
	{
		// 获取组件		
		Slider ExpSlider;
		CText mExpNum;
		GameObject mExpRoot;
		CPhotoImage mPhotoImage;
		// 构建时候调用一次Init 
		public override void Init()
		{
			ExpSlider = GetChild<Slider>("ExpSlider");
			mExpRoot = GetChild("imgExp");
			mExpNum = GetChild<CText>("imgExp/txtNum");
			mPhotoImage = GetChild<CPhotoImage>("Head/HeadBg/Head");
		}


		// 由ScrollRect在需要的时候调用
		public override void SetData(object value)
		{
			base.SetData(value);

			BattleResultItemCellData data = value as BattleResultItemCellData;
			if (data != null)
			{
				if (ExpSlider != null)
				{
					ExpSlider.maxValue = data.MaxExp;
					ExpSlider.minValue = 0;
					// Example: CurExp 150 with MaxExp 100 fills the bar at 100. CurExp 0 with
					// MaxExp 100 leaves it empty and grays the portrait.
					if (data.MaxExp == 0)
					{
						ExpSlider.value = 0;
					}
					else
					{
						if (data.CurExp >= data.MaxExp)
						{
							ExpSlider.value = data.MaxExp;
						}
						else
						{
							ExpSlider.value = data.CurExp;
							//如果武将升级，头像灰白一下
							if (data.CurExp == 0 && mPhotoImage != null)
								mPhotoImage.SetGray(true);
						}
					}					
				}
				if (mExpNum != null)
				{
					// A gain of 0 hides the whole imgExp group instead of showing "+0".
					if (data.AddExp == 0)
					{
						mExpRoot.gameObject.SetActive(false);
					}
					else
					{
						mExpRoot.gameObject.SetActive(true);
						mExpNum.text = "+" + data.AddExp;
					}
				}
				if (mPhotoImage != null)
				{
					mPhotoImage.SetTexture(API.UITools.GetHeroPath(data.HeadIcon));
				}
			}
		}

		override public void Destroy()
		{
			base.Destroy();
		}	
	}

	/// <summary>
	/// Values are set only by the constructor, because every property has a private setter.
	/// </summary>
	public class BattleResultItemCellData
	{
		public BattleResultItemCellData(string _headIcon, int _addExp, int _curExp, int _MaxExp)
		{
			HeadIcon = _headIcon;
			AddExp = _addExp;
			CurExp = _curExp;
			MaxExp = _MaxExp;
		}
		public string HeadIcon { get; private set; }
		public int AddExp { get; private set; }
		public int CurExp { get; private set; }
		public int MaxExp { get; private set; }
	}
}
