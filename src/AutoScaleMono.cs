/*
 * Pulses an object's uniform localScale on a sine wave between minScale and maxScale, either
 * forever or for a quarter or half period. StartScaleAnimation adds or reuses the component and
 * passes the settings through StartAni to FreshValue, which precomputes the wave and rewinds the
 * clock. Update sets the scale each frame. In the finite modes it ends on a fixed scale and stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScaleMono : MonoBehaviour
{
	private float count = 0f;
	private float timeScale;
	private float funcScale;
	private float funcOffset;
	private AutoScaleMono.ContinueTime mContinue;
	public float roundT = 0.6f;
	public float maxScale = 1.06f;
	public float minScale = 1f;

	public enum ContinueTime
	{
		FOREVER,
		QUARTER,
		HALF
	}

	private bool bUpdate = true;

	public static void StartScaleAnimation(GameObject obj, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 1f)
	{
		// The near-zero check protects the division by roundT in FreshValue.
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoScaleMono AScaleMono = obj.GetComponent<AutoScaleMono>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoScaleMono>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, AutoScaleMono.ContinueTime.FOREVER);
	}

	public static void StartScaleAnimation(GameObject obj, AutoScaleMono.ContinueTime continueT, float _roundT = 0.6f, float _maxScale = 1.06f, float _minScale = 1f)
	{
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoScaleMono AScaleMono = obj.GetComponent<AutoScaleMono>();
		if (null == AScaleMono)
		{
			AScaleMono = obj.AddComponent<AutoScaleMono>();
		}
		AScaleMono.StartAni(_roundT, _maxScale, _minScale, continueT);
	}

	private void StartAni(float _roundT, float _maxScale, float _minScale, AutoScaleMono.ContinueTime cnt = AutoScaleMono.ContinueTime.FOREVER)
	{
		roundT = _roundT;
		maxScale = _maxScale;
		minScale = _minScale;
		mContinue = cnt;
		FreshValue();
	}

	private void FreshValue()
	{
		if (roundT < 0.001f && roundT > -0.001f)
		{
			return;
		}
		count = 0f;
		timeScale = 6.28318548f / roundT;
		// Example with the defaults 1.06 and 1: funcScale is 0.06 and funcOffset is 1. The scale
		// starts at 1.03 and peaks at 1.06 after 0.15 seconds.
		funcScale = Mathf.Abs(maxScale - minScale);
		funcOffset = Mathf.Min(maxScale, minScale);
		bUpdate = true;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (bUpdate && null != gameObject && gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// All three axes get the same factor, so any non-uniform scale on the object is
			// replaced.
			base.transform.localScale = Vector3.one * (funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset);
			count += Time.deltaTime;
			if (mContinue == AutoScaleMono.ContinueTime.HALF)
			{
				if (count * 2f > roundT)
				{
					bUpdate = false;
					// HALF resets the scale to exactly 1 rather than to minScale.
					base.transform.localScale = Vector3.one;
				}
			}
			else if (mContinue == AutoScaleMono.ContinueTime.QUARTER && count * 4f > roundT)
			{
				bUpdate = false;
				// QUARTER ends at the peak of the wave, which is maxScale.
				base.transform.localScale = Vector3.one * maxScale;
			}
		}
	}

	/// <summary>
	/// Runs on every enable, so the pulse restarts and a finished run plays again.
	/// </summary>
	private void OnEnable()
	{
		FreshValue();
	}
}
