/*
 * Extends the grid layout so that spacing, padding, column count or cell width are recomputed from
 * the rect's current width. AutoLayout holds all the logic. It runs on Awake, on Start, whenever
 * the rect's size changes, and when childAlignment is set through this class. The chosen
 * ConstraintType decides which base grid values get rewritten. The mLast fields record the width,
 * column count and child count from the latest pass.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	using Extends;

	/// <summary>
	/// 根据可用宽度自动调整间距或单元尺寸的网格布局
	/// </summary>
	[AddComponentMenu("UI/CAutoGridLayoutGroup", 15)]
	public class CAutoGridLayoutGroup : GridLayoutGroup, UnityEngine.UI.Extends.IDiscrete
	{
		protected float mLastConstraintCount;
		protected float mLastRectWidth;
		protected float mLastChildCount;

		/// <summary>
		/// Selects which branch of AutoLayout runs.
		/// </summary>
		[SerializeField]
		public ConstraintType constraintType = ConstraintType.FlexibleCountWithConstraintSize;

		/// <summary>
		/// The smallest horizontal gap allowed between cells when working out how many fit in one
		/// row.
		/// </summary>
		[SerializeField]
		public float MinSpaceX = 1.0f;
		//控制布局  自适应确保控制在一排
		[SerializeField]
		public bool AutoExpand = true;

		//覆盖物体竖直顶级对齐方面的设置
		public new TextAnchor childAlignment
		{
			get
			{
				return base.childAlignment;
			}
			// The property is declared with new, so only assignments through a
			// CAutoGridLayoutGroup reference rerun the layout. Assigning through a GridLayoutGroup
			// reference skips it.
			set
			{
				base.childAlignment = value;
				AutoLayout();
			}
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public bool Discrete()
		{
			return true;
		}

		protected override void Awake()
		{
			base.Awake();
			AutoLayout();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected void Update()
		{
		}

		protected override void Start()
		{
			AutoLayout();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			AutoLayout();
		}

		public void AutoLayout()
		{
			if (rectTransform == null)
			{
				return;
			}

			switch (constraintType)
			{
				case ConstraintType.ConstraintCountWithConstraintSize:
					{
						if (rectTransform.childCount > 0)
						{
							// Every child is assumed to be as wide as the first child's
							// sizeDelta.x.
							float width = rectTransform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
							float offset = rectTransform.rect.width;
							float sum = offset - width * rectTransform.childCount - (base.padding.left + base.padding.right);
							// 剩余宽度平均分给每个物体
							float sx = sum / rectTransform.childCount;
							// Example: a rect 500 wide with three 100-wide children and padding of
							// 10 on each side leaves 180. Spacing becomes 60.
							base.spacing = new Vector2(sx, base.spacing.y);
						}
						break;
					}
				case ConstraintType.FlexibleCountWithConstraintSize:
					{
						float Setwitdh = rectTransform.rect.width;
						int ChildCount = rectTransform.childCount;
						// How many cells fit in one row. Example: width 500, cell 100 and
						// MinSpaceX 1 give 4.
						int mod = (int)(Setwitdh / (cellSize.x + MinSpaceX));
						int modNum = ChildCount < mod ? ChildCount : mod;
						// Forces at least one column, so an empty group still leaves a positive
						// count for the division below.
						modNum = modNum <= 0 ? 1 : modNum;
						float NotInUse = Setwitdh - (cellSize.x + MinSpaceX) * modNum;

						// Centred alignment, or more children than fit in one row, spreads the
						// leftover width evenly over the gaps and both side paddings. Continuing
						// the example with 3 children: modNum is 3, NotInUse is 197 and addSpace
						// is 49.25. That gives a padding of 49 on each side.
						if ((childAlignment == TextAnchor.MiddleCenter || mod < ChildCount) && AutoExpand)
						{
							float addSpace = NotInUse / (modNum + 1);
							base.spacing = new Vector2(addSpace, base.spacing.y);
							base.padding.left = (int)addSpace;
							base.padding.right = (int)addSpace;
						}
						else
						{
							//修正padding值不对的问题
							if (base.padding.left < -100)
							{
								base.padding.left = 0;
							}
							if (base.padding.right < -100)
							{
								base.padding.right = 0;
							}
							// Otherwise the existing padding is kept. The gap is then sized so
							// that the columns that fit fill the remaining width.
							float w = Setwitdh - base.padding.left - base.padding.right;
							// 计算一行显示的个数
							int l = (int)(w / (cellSize.x + MinSpaceX));
							// 计算一行的空间
							float w1 = w / l - cellSize.x;
							base.spacing = new Vector2(w1, base.spacing.y);
						}

						base.constraint = Constraint.FixedColumnCount;
						// The column count is the full fit count mod, not modNum, so a row can
						// have more columns than there are children.
						base.constraintCount = mod;

						mLastRectWidth = Setwitdh;
						mLastConstraintCount = constraintCount;
						mLastChildCount = rectTransform.childCount;
						break;
					}
				case ConstraintType.ConstraintCountWithFlexibleSize:
					{
						float Setwitdh1 = rectTransform.rect.width;
						switch (constraint)
						{
							case Constraint.FixedColumnCount:
								{
									float w = Setwitdh1 - base.padding.left - base.padding.right;
									int l = constraintCount;
									// Cell width is the padded width split across the fixed
									// columns, minus one spacing. Example: 600 wide, no padding, 3
									// columns and spacing 10 give cells 190 wide.
									float w1 = w / l - base.spacing.x;
									base.cellSize = new Vector2(w1, base.cellSize.y);
									base.constraint = Constraint.FixedColumnCount;
									base.constraintCount = l;
									break;
								}
							case Constraint.FixedRowCount:
								{
									float w = Setwitdh1 - base.padding.left - base.padding.right;
									int l = rectTransform.childCount;
									if (l == 0)
									{
										break;
									}
									// With fixed rows, the width per child is multiplied by the
									// row count. The child-count check above avoids dividing by
									// zero.
									float w1 = w / l * constraintCount - base.spacing.x;
									base.cellSize = new Vector2(w1, base.cellSize.y);
									base.constraint = Constraint.FixedRowCount;
									break;
								}
						}
						mLastRectWidth = Setwitdh1;
						mLastConstraintCount = constraintCount;
						mLastChildCount = rectTransform.childCount;
						break;
					}
			}
		}

		public enum ConstraintType
		{
			//同列表的排数量固定，横向长度基本一致
			ConstraintCountWithConstraintSize = 0,
			//同列表可以单行显示(当前设置下)
			FlexibleCountWithConstraintSize = 1,
			//x值方向上填满
			ConstraintCountWithFlexibleSize = 2
		}
	}
}
