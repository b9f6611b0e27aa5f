/*
 * Shows a number at a given local position and animates it upward, then reports that it has
 * finished through an event. Play places the NumText and sets its value. With UseAphla on, the
 * text first grows and fades in for 0.25 s before Play calls Fly; otherwise Play calls Fly at
 * once. Fly raises the text by Height plus a random extra of up to OffSet over 1 s while shrinking
 * it. When that move ends, OnFinish dispatches OnFlyFinish carrying this instance. If TextData or
 * the NumText is missing, Play logs a warning and does nothing.
 */
using Civilization.Core;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI.Extends;

/// <summary>
/// 飘字管理类，处理Panel持有的数字飘动以及其它飘动事件
/// </summary>
public class FlowNumText : EventDispatcher
{
    /// <summary>
    /// 飘动结束
    /// </summary>
    public const int OnFlyFinish = 10001;

    public FlowNumText(FlowNumTextData textData, NumText text)
    {
        this.TextData = textData;
        mNumText = text;
    }
    /// <summary>
    /// When go is null or has no NumText component, mNumText stays null and later Play calls only
    /// log a warning.
    /// </summary>
    public FlowNumText(FlowNumTextData textData, GameObject go)
    {
        this.TextData = textData;
        if (go != null)
        {
            NumText nt = go.GetComponent<NumText>();
            mNumText = nt;
        }
    }
    
    public FlowNumTextData TextData
    {
        get;
        private set;
    }

    public NumText mNumText
    {
        get;
        private set;
    }

    public void Play(Vector3 Position, int Num)
    {
        if (this.TextData == null)
        {
            LogHelper.LogWarning("FlowNumText::Play() TextData==null");
            return;
        }
        if (this.mNumText == null)
        {
            LogHelper.LogWarning("FlowNumText::Play() mNumText==null");
            return;
        }
        // This position is local to the text's parent, and Fly later measures the rise from it.
        this.mNumText.transform.localPosition = Position;
        this.mNumText.Num = Num;
        if (this.TextData.UseAphla)
        {
            Vector3 Scale = Vector3.one;

            TweenScale ts = TweenScale.Begin(this.mNumText.gameObject,0.25f,Scale);
            ts.from = Scale;
            ts.to = Scale * 1.2f;

            // The alpha tween runs from 0 to 1, so the text fades in during the grow step.
            float Aphla = 1.0f;
            TweenAlpha ta = TweenAlpha.Begin(this.mNumText.gameObject,0.25f,Aphla, 0f);
            ta.from = 0f;
            ta.to = Aphla;

            // Fly receives Vector3.one, not the 1.2 scale this tween reaches, so its shrink tween
            // starts from scale 1.
            ts.SetOnFinished(()=> {
                Fly(Scale);
            });
        }else
        {
            Fly(Vector3.one);
        }
    }
    private void Fly(Vector3 Scale)
    {
        if (this.TextData == null)
            return;
        if (this.mNumText == null)
            return;
        // The rise is Height plus Random.Range(0, OffSet). With the defaults of 50 and 10, the
        // text ends 50 to 60 units above its start.
        Vector3 Position = this.mNumText.transform.localPosition +
            new Vector3(0, this.TextData.Height + Random.Range(0, this.TextData.OffSet), 0);
        TweenPosition tp = TweenPosition.Begin(this.mNumText.gameObject,1f, Position);
        tp.from = this.mNumText.gameObject.transform.localPosition;
        tp.to = Position;

        // The shrink to half size takes 0.25 s while the move takes 1 s, so the text reaches half
        // size early and keeps rising.
        TweenScale ts = TweenScale.Begin(this.mNumText.gameObject, 0.25f, Scale);
        ts.from = Scale;
        ts.to = Scale * 0.5f;

        // Only the 1 s position tween triggers completion; the shorter scale tween has no
        // callback.
        tp.SetOnFinished(()=>{
            OnFinish();
        });
    }
    private void OnFinish()
    {
        VarStore bv = VarStore.CreateVarStore();
        bv.AddObject(this);

        this.DispatchEvent(new BubbleEvent(OnFlyFinish, bv));
    }

    /// <summary>
    /// Destroys the NumText's GameObject after base cleanup, so the on-screen text goes away
    /// together with this object.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        if (this.mNumText != null)
            GameObject.Destroy(this.mNumText.gameObject);
    }
}

public class FlowNumTextData
{
    /// <summary>
    /// Defaults give a 50-unit rise, up to 10 units extra, and no grow-and-fade step.
    /// </summary>
    public FlowNumTextData()
    {
        this.Height = 50;
        this.OffSet = 10;
        this.Prefix = "num_hx_";
        this.Symbol = false;
        this.UseAphla = false;
    }
    public FlowNumTextData(float height,float offset,string prefix,bool symbol,bool aphal)
    {
        this.Height = height;
        this.OffSet = offset;
        this.Prefix = prefix;
        this.Symbol = symbol;
        this.UseAphla = aphal;
    }
    /// <summary>
    /// 文本高度
    /// </summary>
    public float Height
    {
        get;
        private set;
    }
    /// <summary>
    /// 偏移量
    /// </summary>
    public float OffSet
    {
        get;
        private set;
    }
    /// <summary>
    /// 前缀
    /// </summary>
    public string Prefix
    {
        get;
        private set;
    }
    /// <summary>
    /// 标记位置
    /// </summary>
    public bool Symbol
    {
        get;
        private set;
    }
    /// <summary>
    /// 是否透明
    /// </summary>
    public bool UseAphla
    {
        get;
        private set;
    }
}
