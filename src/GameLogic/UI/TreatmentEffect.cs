/*
 * Shows a floating heal number. Play tweens the widget 20 units up from its anchored position and
 * shows the parsed amount as given, for example "35" as 35. When the tween finishes, it bubbles
 * BATTLE_EVENT_EFFECT_FINISHED carrying itself. Create must run with a prefab first, because the
 * tween and text are found on it.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
  public class TreatmentEffect : EffectBase
  {
    private TweenPosition mTween;

    private NumText mText;
    public TreatmentEffect()
    {
      
    }

    public override void Create(GameObject prefab)
    {
      base.Create(prefab);
      if (prefab != null)
      {
        mText = API.UITools.GetChild<NumText>("Value", prefab);
        mTween = prefab.GetComponent<TweenPosition>();
        mTween.SetOnFinished(OnPlayFinished);
      } 
    }

    public override void Init()
    {
      base.Init();
      
    }

    public override void Play(VarStore varStore)
    {
      if (mTween != null)
      {
        Active = true;
        mTween.from = Position2D;
        mTween.to = new Vector3(Position2D.x, Position2D.y+20);
        mTween.PlayForward();
      }

      if (mText != null)
      {
        // Only one value, the amount string, is read from the store.
        string num = varStore.GetString();
        mText.Num = API.StringHelper.IntParse(num);
      }
    }

    public override void Clear()
    {
      if (mTween!=null)
      {
        mTween.ResetToBeginning();
      }
    }

    protected override void OnPlayFinished()
    {
      VarStore varStore = VarStore.CreateVarStore();
      varStore.AddObject(this);
      DispatchEvent(new BubbleEvent(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, varStore));
    }

    public override Vector2 Position2D
    {
      get
      {

        // Position access is guarded by Prefab being set, not by rectTransform itself.
        if (Prefab != null)
        {
          return rectTransform.anchoredPosition;
        }

        return Vector2.zero;
      }
      set
      {

        if (Prefab != null)
        {
          rectTransform.anchoredPosition = value;
        }

      }

    }
  }
}
