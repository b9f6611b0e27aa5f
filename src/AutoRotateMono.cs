/*
 * Rocks an object about one local axis, sweeping the angle on a sine wave between minAngle and
 * maxAngle degrees and repeating forever. StartRotateAnimation adds or reuses the component and
 * passes the settings through StartAni to FreshValue, which derives the wave and rewinds the
 * clock. Update writes the angle each frame until StopRotateAnimation or StopUpdate clears
 * bUpdate, which leaves the current rotation in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoRotateMono : MonoBehaviour
{
	private float count = 0f;
	private float timeScale;
	private float funcScale;
	private float funcOffset;

	/// <summary>
	/// With the defaults, the angle swings between 16 and 32 degrees with a period of 0.16 seconds.
	/// </summary>
	public float roundT = 0.16f;
	public float maxAngle = 32f;
	public float minAngle = 16f;

	private bool bUpdate = true;

	public AutoRotateMono.RotateLine rotateLine = AutoRotateMono.RotateLine.Z;

	public static void StartRotateAnimation(GameObject obj, float _roundT = 0.16f, float _maxAngle = 32f, float _minAngle = 16f, AutoRotateMono.RotateLine _line = AutoRotateMono.RotateLine.Z)
	{
		if (null == obj || (_roundT < 0.001f && _roundT > -0.001f))
		{
			return;
		}
		AutoRotateMono aRotMono = obj.GetComponent<AutoRotateMono>();
		if (null == aRotMono)
		{
			aRotMono = obj.AddComponent<AutoRotateMono>();
		}
		aRotMono.StartAni(_roundT, _maxAngle, _minAngle, _line);
	}

	public static void StopRotateAnimation(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		var RotateMono = obj.GetComponent<AutoRotateMono>();
		if(RotateMono == null)
		{
			return;
		}
		RotateMono.StopUpdate();
	}

	public void StopUpdate()
	{
		bUpdate = false;
	}

	private void StartAni(float _roundT, float _maxAngle, float _minAngle, AutoRotateMono.RotateLine _line)
	{
		roundT = _roundT;
		maxAngle = _maxAngle;
		minAngle = _minAngle;
		rotateLine = _line;
		FreshValue();
	}

	private void FreshValue()
	{
		if (roundT < 0.001f && roundT > -0.001f)
		{
			return;
		}
		count = 0f;
		// Two pi divided by the period makes one full swing take roundT seconds.
		timeScale = 6.28318548f / roundT;
		funcScale = Mathf.Abs(maxAngle - minAngle);
		funcOffset = Mathf.Min(maxAngle, minAngle);
		bUpdate = true;
	}

	private Vector3 s_angle = Vector3.zero;
	private void Start()
	{
	}

	private void Update()
	{
		if (bUpdate && null != gameObject && gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// The whole Euler vector is rebuilt from zero. The other two axes are forced to 0
			// every frame, so any rotation set on them elsewhere is lost.
			s_angle = Vector3.zero;
			if (rotateLine == AutoRotateMono.RotateLine.X)
			{
				// Example with the defaults: funcScale 16 and funcOffset 16 give 24 degrees at
				// count zero and 32 degrees a quarter period in.
				s_angle.x = funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset;
			}
			else if (rotateLine == AutoRotateMono.RotateLine.Y)
			{
				s_angle.y = funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset;
			}
			else if (rotateLine == AutoRotateMono.RotateLine.Z)
			{
				s_angle.z = funcScale * (Mathf.Sin(count * timeScale) + 1f) * 0.5f + funcOffset;
			}
			base.transform.localEulerAngles = s_angle;
			count += Time.deltaTime;
		}
	}

	/// <summary>
	/// Every enable restarts the wave at phase zero and re-arms a stopped rotation.
	/// </summary>
	private void OnEnable()
	{
		FreshValue();
	}

	public enum RotateLine
	{
		X,
		Y,
		Z
	}
}
