// Stand-in for the FXMaker effect scripts (NcEffectAniBehaviour, NcCurveAnimation, NcUvAnimation,
// NcUICurveAnimation) that the effect prefabs carry. With no renderer they only keep the time their
// animation started.
using UnityEngine;

public class NcEffectAniBehaviour : MonoBehaviour
{
    protected float m_fStartTime;

    protected virtual void OnEnable()
    {
        ResetAnimation();
    }

    /// <summary>
    /// Plays the animation again from its start.
    /// </summary>
    public virtual void ResetAnimation()
    {
        m_fStartTime = Time.time;
    }
}

public class NcCurveAnimation : NcEffectAniBehaviour
{
}

public class NcUvAnimation : NcEffectAniBehaviour
{
}

public class NcUICurveAnimation : NcEffectAniBehaviour
{
    /// <summary>
    /// Seconds to wait after a start before the curves run.
    /// </summary>
    public float m_fDelayTime;
}
