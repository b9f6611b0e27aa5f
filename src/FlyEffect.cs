/*
 * Animates an object's flight to a target: it grows to 1.2 times its local scale in 0.25 seconds,
 * then moves there over one second while shrinking toward toScale times the original scale, and
 * dispatches OnFlyFinish when the move ends.
 */
using UnityEngine;
using Civilization.Launch.Event;

public class FlyEffect : EventDispatcher
{
    public const int OnFlyFinish = 10001;

	public  FlyEffect()
    { }
	public  void CopyItem(GameObject soure, Vector3 TargetPos,float toScale = 0.5f)
	{
		// A null source starts no tween, so OnFlyFinish is never dispatched for that call.
		if (null != soure) 
		{
			Vector3 Scale = soure.transform.localScale;
			TweenScale BigScale = TweenScale.Begin(soure.gameObject,0.25f, Scale);
			BigScale.from = Scale;
			BigScale.to = Scale * 1.2f;
			
			BigScale.SetOnFinished(() => {
				TweenPosition Tween = TweenPosition.Begin(soure.gameObject, 1f, TargetPos);
				Tween.from = soure.gameObject.transform.localPosition;
				Tween.to =TargetPos;

				TweenScale NewScaleValue = TweenScale.Begin(soure.gameObject,0.25f,Scale);
				NewScaleValue.from = Scale;
				NewScaleValue.to = Scale * toScale;
				
				Tween.SetOnFinished(() => {
                    OnFinish();
                });
			});
		}
	}
    void OnFinish()
    {
        DispatchEvent(new BubbleEvent(OnFlyFinish));
    }


	

}
