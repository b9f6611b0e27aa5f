/*
 * Moves an object's localPosition from startPos to endPos in rounds of wait, linear move, then
 * wait, either looping or stopping after one round. StartMoveAnimation checks its input, finds or
 * adds the component and calls StartAni. StartAni stores the timings and caches the offset and
 * round length. Update maps the elapsed time within the round to a progress value each frame.
 * StopAni only clears bUpdate, so the object stays where it is.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// local position move
/// </summary>
public class AutoMoveMono : MonoBehaviour
{
	private float count = 0f;
	public float startWait;
	public float endWait;
	public float moveTime;
	private float roundT = 0.6f;
	public Vector3 endPos = Vector3.zero;
	public Vector3 startPos = Vector3.zero;
	private Vector3 offsetPos = Vector3.zero;

	private AutoMoveMono.ContinueTime mContinue;

	public enum ContinueTime
	{
		LOOP,
		ONCE
	}

	private bool bUpdate = true;

	public static void StartMoveAnimation(GameObject obj, Vector3 _start, Vector3 _end, float _moveT, AutoMoveMono.ContinueTime _continue = AutoMoveMono.ContinueTime.LOOP, float _startWT = 0f, float _endWT = 0f)
	{
		// Rejected inputs are equal endpoints, a move time within 0.001 of zero (it is used as a
		// divisor for progress), and negative waits.
		if (null == obj || _start == _end || (_moveT < 0.001f && _moveT > -0.001f || (_startWT < -0.0001f || _endWT < -0.0001f)))
		{
			return;
		}
		AutoMoveMono AMoveMono = obj.GetComponent<AutoMoveMono>();
		if (null == AMoveMono)
		{
			AMoveMono = obj.AddComponent<AutoMoveMono>();
		}
		AMoveMono.StartAni(_start, _end, _moveT, _continue, _startWT, _endWT);
	}

	public static void StopMoveAnimation(GameObject obj)
	{
		if (null == obj)
		{
			return;
		}
		AutoMoveMono AMoveMono = obj.GetComponent<AutoMoveMono>();
		if (AMoveMono != null)
		{
			AMoveMono.StopAni();
		}
	}

	public void StopAni()
	{
		bUpdate = false;
	}

	private void StartAni(Vector3 _start, Vector3 _end, float _moveT, AutoMoveMono.ContinueTime _continue = AutoMoveMono.ContinueTime.LOOP, float _startWT = 0f, float _endWT = 0f)
	{
		startPos = _start;
		endPos = _end;
		moveTime = _moveT;
		mContinue = _continue;
		startWait = _startWT;
		endWait = _endWT;
		offsetPos = endPos - startPos;
		// Round length example: startWait 0.5, moveTime 1 and endWait 0.5 give roundT 2.
		roundT = moveTime + startWait + endWait;
		FreshValue();
	}

	/// <summary>
	/// There is no OnEnable reset here. Disabling the object pauses the move, and re-enabling
	/// continues from the same count.
	/// </summary>
	private void FreshValue()
	{
		count = 0f;
		bUpdate = true;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (bUpdate && null != gameObject && gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// This is count modulo roundT. Example with roundT 2: count 2.7 gives int(1.35) = 1,
			// so timeInRound is 0.7. With startWait 0.5 and moveTime 1, progress is then 0.2.
			float timeInRound = count - (float)((int)(count / roundT)) * roundT;
			float progress = 0f;
			if (timeInRound <= startWait)
			{
				progress = 0f;
			}
			else if (timeInRound > startWait && timeInRound < startWait + moveTime)
			{
				progress = (timeInRound - startWait) / moveTime;
			}
			else if (timeInRound >= startWait + moveTime)
			{
				// This branch covers the end wait and holds the object at endPos.
				progress = 1f;
			}
			base.transform.localPosition = startPos + offsetPos * progress;
			count += Time.deltaTime;
			// When count has just passed roundT, the position set this frame was still computed
			// from the earlier count. Snapping to endPos makes a ONCE run finish exactly there.
			if (mContinue == AutoMoveMono.ContinueTime.ONCE && count >= roundT)
			{
				base.transform.localPosition = startPos + offsetPos;
				bUpdate = false;
			}
		}
	}
}
