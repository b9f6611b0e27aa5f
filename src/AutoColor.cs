/*
 * Cycles a UI Graphic's color between FormColor and ToColor by feeding a sine wave into
 * Color.Lerp. The StartScaleAnimation overloads find or add the component, and StartAni has
 * FreshValue precompute the wave, which Update advances every frame. Here maxScale and minScale
 * bound the lerp factor rather than a size. QUARTER and HALF end on a fixed color.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoColor : MonoBehaviour {

	public Color FormColor;
	public Color ToColor;

	private float count = 0f;
	private float timeScale;
	private float funcScale;
	private float funcOffset;

	private AutoColor.ContinueTime mContinue;

	public float roundT = 1f;
	public float maxScale = 1.06f;
	public float minScale = 0.1f;

	public enum ContinueTime
	{
		FOREVER,
		QUARTER,
		HALF
	}

	private bool bUpdate = true;

	private Graphic mGraphic;

	/// <summary>
	/// This overload always uses FOREVER; the next overload lets the caller choose the stop mode.
	/// </summary>
	public static void StartScaleAnimation(GameObject obj, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 0.1f)
	{
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoColor AScaleMono = obj.GetComponent<AutoColor>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoColor>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, AutoColor.ContinueTime.FOREVER);
	}

	public static void StartScaleAnimation(GameObject obj, AutoColor.ContinueTime continueT, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 0.1f)
	{
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoColor AScaleMono = obj.GetComponent<AutoColor>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoColor>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, continueT);
	}

	private void StartAni(float _roundT, float _maxScale, float _minScale, AutoColor.ContinueTime cnt = AutoColor.ContinueTime.FOREVER)
	{
		roundT = _roundT;
		maxScale = _maxScale;
		minScale = _minScale;
		mContinue = cnt;
		FreshValue();
	}

	private void FreshValue()
	{
		// Periods within 0.001 of zero are ignored and the previous wave values are kept, because
		// the next lines divide by roundT.
		if (roundT < 0.001f && roundT > -0.001f)
		{
			return;
		}
		count = 0f;
		timeScale = 6.28318548f / roundT;
		funcScale = Mathf.Abs(maxScale - minScale);
		funcOffset = Mathf.Min(maxScale, minScale);
		bUpdate = true;
	}

	private void Start()
	{
		// If the object has no Graphic, Update does nothing.
		mGraphic = transform.GetComponent<Graphic>();
	}

	private void Update()
	{
		if (bUpdate && null != gameObject && mGraphic != null && gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// The factor ranges between the two bounds, and Color.Lerp clamps it to 0..1. With the
			// default 0.1..1.06, the color holds at ToColor while the factor exceeds 1.
			mGraphic.color = Color.Lerp(FormColor, ToColor, funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset);
			count += Time.deltaTime;
			if (mContinue == AutoColor.ContinueTime.HALF)
			{
				// HALF stops on the first frame after half a period and snaps to FormColor.
				if (count * 2f > roundT)
				{
					bUpdate = false;
					mGraphic.color = FormColor;
				}
			}
			else if (mContinue == AutoColor.ContinueTime.QUARTER && count * 4f > roundT)
			{
				// QUARTER stops past a quarter period, near the sine peak, and snaps to ToColor.
				bUpdate = false;
				mGraphic.color = ToColor;
			}
		}
	}

	public void SetMaxAlpha()
	{
		if (mGraphic != null)
		{
			// bUpdate stays set, so an unfinished cycle overwrites this color on the next frame.
			mGraphic.color = ToColor;
		}
	}

	private void OnEnable()
	{
		// Each re-enable restarts the cycle from phase zero with the stored period and bounds.
		FreshValue();
	}
}
