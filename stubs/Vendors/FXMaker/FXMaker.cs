// Stand-in for the FXMaker effect scripts (NcCurveAnimation, NcUvAnimation, NcUICurveAnimation) that the
// effect prefabs carry. With no renderer they only keep the time their animation started.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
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

public class NcCurveAnimation : NcEffectBehaviour
{
}

public class NcUvAnimation : NcEffectBehaviour
{
}

public class NcUICurveAnimation : NcEffectBehaviour
{
    /// <summary>
    /// Seconds to wait after a start before the curves run.
    /// </summary>
    public float m_fDelayTime;
}
