// Stand-in for NGUI's tween components (TweenAlpha, TweenColor, TweenPosition, TweenScale, TweenRotation,
// TweenTransform, NGUI for Unity). Each blends its from and to values by the factor UITweener gives it.
using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private bool mCached = false;
    private UIWidget mWidget;
    private UIPanel mPanel;
    private SpriteRenderer mSr;
    private CanvasGroup mGroup;
    private Graphic mGraphic;

    private void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
        mPanel = GetComponent<UIPanel>();
        mSr = GetComponent<SpriteRenderer>();
        mGroup = GetComponent<CanvasGroup>();
        mGraphic = GetComponent<Graphic>();
    }

    public float value
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.alpha;
            if (mPanel != null) return mPanel.alpha;
            if (mSr != null) return mSr.color.a;
            if (mGroup != null) return mGroup.alpha;
            if (mGraphic != null) return mGraphic.color.a;
            // With none of these components the stub reads 1 and the setter changes nothing, where
            // NGUI's TweenAlpha also tries the renderer's material.
            return 1f;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.alpha = value;
            else if (mPanel != null) mPanel.alpha = value;
            else if (mSr != null)
            {
                Color c = mSr.color;
                c.a = value;
                mSr.color = c;
            }
            else if (mGroup != null) mGroup.alpha = value;
            else if (mGraphic != null)
            {
                Color c = mGraphic.color;
                c.a = value;
                mGraphic.color = c;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration, delay);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private bool mCached = false;
    private UIWidget mWidget;
    private SpriteRenderer mSr;
    private Graphic mGraphic;

    private void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
        mSr = GetComponent<SpriteRenderer>();
        mGraphic = GetComponent<Graphic>();
    }

    public Color value
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            if (mSr != null) return mSr.color;
            if (mGraphic != null) return mGraphic.color;
            return Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.color = value;
            else if (mSr != null) mSr.color = value;
            else if (mGraphic != null) mGraphic.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }

    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenRotation : UITweener
{
    /// <summary>
    /// Euler angles; each axis is blended on its own, so a turn of several full circles runs in full.
    /// </summary>
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(
            Mathf.Lerp(from.x, to.x, factor),
            Mathf.Lerp(from.y, to.y, factor),
            Mathf.Lerp(from.z, to.z, factor)));
    }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    private bool mCached = false;
    private Vector3 mPos;
    private Quaternion mRot;
    private Vector3 mScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        if (!mCached)
        {
            // Without a from transform the tween starts where the object stood when it first ran.
            mCached = true;
            mPos = transform.position;
            mRot = transform.rotation;
            mScale = transform.localScale;
        }

        if (from != null)
        {
            transform.position = from.position * (1f - factor) + to.position * factor;
            transform.localScale = from.localScale * (1f - factor) + to.localScale * factor;
            transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
        }
        else
        {
            transform.position = mPos * (1f - factor) + to.position * factor;
            transform.localScale = mScale * (1f - factor) + to.localScale * factor;
            transform.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
        }
    }
}
