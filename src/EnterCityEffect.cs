/*
 * Drives a scene-change transition made of two cloud halves, "yun1" and "yun0", which tween across
 * a full-screen mask. A forward play slides the halves to their end positions and a reverse play
 * slides them back to their start positions. Each direction starts a timer of the same duration,
 * and that timer dispatches the completion event. Call order is: construct, then Init, then the
 * play methods. The Playing and CurrentStyle setters both refresh whether the mask blocks input.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;
using Helpers = Civilization.Core.Helpers;
using Launch = Civilization.Launch;
using API = Civilization.GameLogic.API;

public class EnterCityEffect : EventDispatcher
{
    /// <summary>
    /// These event IDs are carried by the BubbleEvent dispatched when each direction's timer fires.
    /// </summary>
    public const int OnEffectPlayCompleteForward = 10001;
    public const int OnEffectPlayCompleteReverse = 10002;
    /// <summary>
    /// These timer names let a pending completion be found, replaced or cancelled.
    /// </summary>
    const string OnEffectPlayCompleteForward_Key = "OnEffectPlayCompleteForward";
    const string OnEffectPlayCompleteReverse_Key = "OnEffectPlayCompleteReverse";

    /// <summary>
    /// This and the next three fields are filled in Init from each tween's configured from/to
    /// values, and they stay the fixed endpoints for every play.
    /// </summary>
    Vector3 mLeftStart;

    Vector3 mLeftEnd;

    Vector3 mRightStart;

    Vector3 mRightEnd;

    bool mPlaying;

    /// <summary>
    /// Tweens and completion timers share this duration in seconds, so the event fires about when
    /// the clouds arrive.
    /// </summary>
    public const float time = 0.3f;

    TweenPosition mLeftTween;

    TweenPosition mRightTween;

    CImage cImage;

    public bool Playing
    {
        get
        {
            return mPlaying;
        }
        set
        {
            mPlaying = value;
            ChangeMask();
        }
    }

    private Style style;
    
    public Style CurrentStyle
    {
        get
        {
            return style;
        }
        set
        {
            style = value;
            ChangeMask();
        }
    }

    public enum Style
    {
        None,
        Forward,
        Reverse
    }

    public GameObject gameObject;

    /// <summary>
    /// This is set only by an Init that finds both tweens, and Destroy clears it. While it is
    /// false, every play is refused.
    /// </summary>
    bool bInit = false;

    public EnterCityEffect(GameObject go)
    {
        gameObject = go;
        if (gameObject != null)
        {
            CCanvasScaler scaler = gameObject.GetComponent<CCanvasScaler>();
            if (scaler != null)
            {
                // A value of 0 matches width and 1 matches height.
                scaler.matchWidthOrHeight = Helpers.Helper.GUI.WidthOrHeightMatch ? 0 : 1;
                scaler.ForceScale();
            }
        }
    }

    public void Init()
    {
        if (gameObject != null)
        {
            mLeftTween = gameObject.transform.Find("yun1").GetComponent<TweenPosition>();
            if (mLeftTween != null)
            {
                // Both clouds start hidden, and only a forward play shows them.
                mLeftTween.gameObject.SetActive(false);
                mLeftStart = mLeftTween.from;
                mLeftEnd = mLeftTween.to;
            }
            else
            {
                Launch.Helpers.LogHelper.LogError("LeftTween Is Null ");
                // Returning here leaves bInit false, so a missing tween disables the effect
                // instead of failing later.
                return;
            }
            mRightTween = gameObject.transform.Find("yun0").GetComponent<TweenPosition>();
            if (mRightTween != null)
            {
                mRightTween.gameObject.SetActive(false);
                mRightStart = mRightTween.from;
                mRightEnd = mRightTween.to;
            }
            else
            {
                Launch.Helpers.LogHelper.LogError("RightTween Is Null ");
                return;
            }
            cImage = gameObject.transform.Find("Mask").GetComponent<CImage>();
            // Going through the setter applies the initial mask state.
            Playing = false;
            bInit = true;
        }
    }

    private void ChangeMask()
    {
        if (cImage != null)
        {
            // The mask catches clicks while a play runs and after a forward play ends, so the
            // covered screen stays blocked. After a reverse play ends, input passes through.
            cImage.raycastTarget = Playing || CurrentStyle == Style.Forward;
        }
    }

    bool CanPlay()
    {
        if (!bInit)
        {
            return false;
        }
        if (Playing)
        {
            return false;
        }
        return true;
    }

    void SetPlayDirection()
    {
        if (CurrentStyle == Style.Forward)
        {
            // Starting from the current position lets a forward play that interrupts a reverse one
            // move on smoothly from wherever the clouds are.
            mLeftTween.SetStartToCurrentValue();
            mRightTween.SetStartToCurrentValue();
        }
        else if (CurrentStyle == Style.Reverse)
        {
            mLeftTween.SetEndToCurrentValue();
            mRightTween.SetEndToCurrentValue();
        }
    }

    // 正向（进入大地图）
    public void PlayForward(VarStore varStore)
    {
        // A switch asked for while the clouds still part closes them again from where they are.
        if (Playing && CurrentStyle == Style.Reverse)
        {
            // Cancelling the reverse timer means its completion event never fires for the
            // interrupted play.
            Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteReverse_Key);
            Playing = false;
        }
        if (!CanPlay())
        {
            return;
        }
        API.Sound.PlayUIAudio("ChangeScene");
        CurrentStyle = Style.Forward;
        SetPlayDirection();
        mLeftTween.gameObject.SetActive(true);
        mRightTween.gameObject.SetActive(true);
        TweenPosition.Begin(mLeftTween.gameObject, time, mLeftEnd);
        TweenPosition.Begin(mRightTween.gameObject, time, mRightEnd);
        Playing = true;
        // Any earlier forward timer is replaced, so each forward play dispatches at most one
        // completion.
        if (Helpers.Helper.Timer.IsHaveTimer(OnEffectPlayCompleteForward_Key))
        {
            Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteForward_Key);
        }
        Helpers.Helper.Timer.CreateNormalTimer(
            OnEffectPlayCompleteForward_Key,
            time, OnPlayCompleteForward, varStore);
    }

    // 反向（离开大地图）
    public void PlayReverse(VarStore varStore)
    {
        if (!CanPlay())
        {
            return;
        }
        CurrentStyle = Style.Reverse;
        SetPlayDirection();
        TweenPosition.Begin(mLeftTween.gameObject, time, mLeftStart);
        TweenPosition.Begin(mRightTween.gameObject, time, mRightStart);
        // When the tweens finish, each cloud is hidden again, ready for the next forward play.
        mLeftTween.AddOnFinished(LeftTweenFinish);
        mRightTween.AddOnFinished(RightTweenFinish);
        Playing = true;
        if (Helpers.Helper.Timer.IsHaveTimer(OnEffectPlayCompleteReverse_Key))
        {
            Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteReverse_Key);
        }
        Helpers.Helper.Timer.CreateNormalTimer(
            OnEffectPlayCompleteReverse_Key,
            time, OnPlayCompleteReverse, varStore);
    }

    void LeftTweenFinish()
    {
        if (mLeftTween != null)
        {
            mLeftTween.gameObject.SetActive(false);
        }
    }

    void RightTweenFinish()
    {
        if (mRightTween != null)
        {
            mRightTween.gameObject.SetActive(false);
        }
    }

    void OnPlayCompleteForward(VarStore varStore)
    {
        Playing = false;
        DispatchEvent(new BubbleEvent(OnEffectPlayCompleteForward, varStore));
        // The forward event passes on the caller's VarStore.
        Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteForward_Key);
    }

    void OnPlayCompleteReverse(VarStore varStore)
    {
        Playing = false;
        Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteReverse_Key);
        // The reverse event carries no payload.
        DispatchEvent(new BubbleEvent(OnEffectPlayCompleteReverse, null));
    }

    public override void Destroy()
    {
        base.Destroy();
        Playing = false;
        // Removing both timers stops completion callbacks from reaching listeners after teardown.
        Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteReverse_Key);
        Helpers.Helper.Timer.DestroyTimer(OnEffectPlayCompleteForward_Key);
        bInit = false;
    }
}
