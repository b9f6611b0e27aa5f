/*
 * Makes a UI Graphic's alpha swing along a sine wave between minScale and maxScale while keeping
 * its original RGB. The static StartScaleAnimation overloads find or add the component, and
 * StartAni stores the parameters so FreshValue can precompute the wave. Update then advances the
 * wave each frame. FOREVER loops until the component is disabled, while QUARTER and HALF stop
 * partway through one period.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 让物体的透明度来回闪烁
/// </summary>
public class AutoAlphaMono : MonoBehaviour
{
	private float count = 0f;
	private float timeScale;
	private float funcScale;
	private float funcOffset;

	private AutoAlphaMono.ContinueTime mContinue;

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

	private float R = 255f;
	private float G = 255f;
	private float B = 255f;

	public static void StartScaleAnimation(GameObject obj, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 0.1f)
	{
		// Periods within 0.001 of zero are rejected because FreshValue divides by roundT.
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoAlphaMono AScaleMono = obj.GetComponent<AutoAlphaMono>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoAlphaMono>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, AutoAlphaMono.ContinueTime.FOREVER);
	}

	public static void StartScaleAnimation(GameObject obj, AutoAlphaMono.ContinueTime continueT, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 0.1f)
	{
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoAlphaMono AScaleMono = obj.GetComponent<AutoAlphaMono>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoAlphaMono>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, continueT);
	}

	private void StartAni(float _roundT, float _maxScale, float _minScale, AutoAlphaMono.ContinueTime cnt = AutoAlphaMono.ContinueTime.FOREVER)
	{
		roundT = _roundT;
		maxScale = _maxScale;
		minScale = _minScale;
		mContinue = cnt;
		FreshValue();
	}

	private void FreshValue()
	{
		// A near-zero period leaves the previously computed wave values unchanged instead of
		// dividing by zero.
		if (roundT < 0.001f && roundT > -0.001f)
		{
			return;
		}
		count = 0f;
		// 2π / roundT gives one full sine cycle per roundT seconds, so with roundT = 0.6 the wave
		// repeats every 0.6 s.
		timeScale = 6.28318548f / roundT;
		funcScale = Mathf.Abs(maxScale - minScale);
		funcOffset = Mathf.Min(maxScale, minScale);
		bUpdate = true;
	}

	private void Start()
	{
		// RGB is captured only once, and Update keeps writing these cached values back.
		mGraphic = transform.GetComponent<Graphic>();
		if (mGraphic != null)
		{
			R = mGraphic.color.r;
			G = mGraphic.color.g;
			B = mGraphic.color.b;
		}
	}

	private void Update()
	{
		if (bUpdate && null != gameObject && mGraphic != null && gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// Alpha is offset + scale·(sin+1)/2, which spans the smaller to the larger bound. With
			// 0.1 and 1.06 it starts at the midpoint 0.58, because sin(0) = 0.
			mGraphic.color = new Color(R, G, B, funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset);
			count += Time.deltaTime;
			if (mContinue == AutoAlphaMono.ContinueTime.HALF)
			{
				// count has already been advanced, so HALF stops on the first frame past half a
				// period and sets alpha to minScale.
				if (count * 2f > roundT)
				{
					bUpdate = false;
					mGraphic.color = new Color(R, G, B, 1f * minScale);
				}
			}
			else if (mContinue == AutoAlphaMono.ContinueTime.QUARTER && count * 4f > roundT)
			{
				// QUARTER stops past a quarter period, where the sine peaks, and pins alpha to
				// maxScale.
				bUpdate = false;
				mGraphic.color = new Color(R, G, B, 1f * maxScale);
			}
		}
	}

	public void SetMaxAlpha()
	{
		if (mGraphic != null)
		{
			// bUpdate stays set, so a running wave overwrites this on the next frame.
			mGraphic.color = new Color(R, G, B, 1);
		}
	}

	private void OnEnable()
	{
		// This runs on every re-enable and restarts from phase zero. AddComponent also triggers it
		// before StartAni supplies values.
		FreshValue();
	}
}
