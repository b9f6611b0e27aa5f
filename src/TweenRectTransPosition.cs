/*
 * Animates a UI element's RectTransform by blending its anchored 3D position and its size delta
 * between start and end values. The UITweener base supplies a factor on each step, and OnUpdate
 * writes both blended values straight to the RectTransform. Begin starts a tween from the
 * element's current position and size toward the given targets.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween RectTrans Position")]
public class TweenRectTransPosition : UITweener
{
	public Vector3 posFrom;
	public Vector3 posTo;

	public Vector3 sizeFrom;
	public Vector3 sizeTo;

	private RectTransform mRectTrans;

	/// <summary>
	/// Looks up the RectTransform on first use, so the properties work even before Awake has run.
	/// </summary>
	public RectTransform cachedTransform
	{
		get
		{
			if (this.mRectTrans == null)
			{
				this.mRectTrans = base.GetComponent<RectTransform>();
			}
			return this.mRectTrans;
		}
	}

	public Vector3 position
	{
		get
		{
			return this.posValue;
		}
		set
		{
			this.posValue = value;
		}
	}

	public Vector3 size
	{
		get
		{
			return this.sizeValue;
		}
		set
		{
			this.sizeValue = value;
		}
	}

	public Vector3 posValue
	{
		get
		{
			return this.cachedTransform.anchoredPosition3D;
		}
		set
		{
			if (this.mRectTrans == null)
			{
				this.cachedTransform.anchoredPosition3D = value;
			}
			else
			{
				this.mRectTrans.anchoredPosition3D = value;
			}
		}
	}

	/// <summary>
	/// sizeDelta is a Vector2, so the z of any value written here is dropped, and reads return z as
	/// 0.
	/// </summary>
	public Vector3 sizeValue
	{
		get
		{
			return this.cachedTransform.sizeDelta;
		}
		set
		{
			if (this.mRectTrans == null)
			{
				this.cachedTransform.sizeDelta = value;
			}
			else
			{
				this.mRectTrans.sizeDelta = value;
			}
		}
	}

	private void Awake()
	{
		this.mRectTrans = base.GetComponent<RectTransform>();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Linear blend: a factor of 0 gives posFrom and 1 gives posTo. With posFrom (0,0,0), posTo
		// (100,0,0) and factor 0.25, the position becomes (25,0,0).
		this.posValue = this.posFrom * (1f - factor) + this.posTo * factor;
		this.sizeValue = this.sizeFrom * (1f - factor) + this.sizeTo * factor;
	}

	public static TweenRectTransPosition Begin(GameObject go, float duration, Vector3 pos, Vector3 size)
	{
		TweenRectTransPosition tweenRectTransPosition = UITweener.Begin<TweenRectTransPosition>(go, duration, 0f);
		tweenRectTransPosition.posFrom = tweenRectTransPosition.posValue;
		tweenRectTransPosition.posTo = pos;
		tweenRectTransPosition.sizeFrom = tweenRectTransPosition.sizeValue;
		tweenRectTransPosition.sizeTo = size;
		// A zero or negative duration jumps straight to both targets and disables the component so
		// no further updates run.
		if (duration <= 0f)
		{
			tweenRectTransPosition.Sample(1f, true);
			tweenRectTransPosition.enabled = false;
		}
		return tweenRectTransPosition;
	}

	[ContextMenu("Set 'posFrom' to current value")]
	public override void SetStartToCurrentValue()
	{
		this.posFrom = this.posValue;
	}

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue()
	{
		this.posTo = this.posValue;
	}

	[ContextMenu("Assume value of 'posFrom'")]
	private void SetCurrentValueToStart()
	{
		this.posValue = this.posFrom;
	}

	[ContextMenu("Assume value of 'To'")]
	private void SetCurrentValueToEnd()
	{
		this.posValue = this.posTo;
	}
}
