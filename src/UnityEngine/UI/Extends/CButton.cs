/*
 * A button that applies colour tints and sprite swaps to a CImage and re-raises clicks through its
 * own event, which carries the button itself. Awake finds the CImage if none was assigned and
 * hooks the base onClick to OnButtonClick. DoStateTransition maps each selection state to a tint,
 * a sprite name and an animator trigger. It then applies whichever one matches the transition
 * mode.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extends
{
	[AddComponentMenu("UI/Extends/CButton", 58)]
	public class CButton : Button
	{
		#region CImage引用
		/// <summary>
		/// Sprite names used by the swap transition. The Normal state uses an empty name instead of
		/// a field.
		/// </summary>
		[SerializeField]
		private string m_HighlightedSpriteName;
		[SerializeField]
		private string m_PressedSpriteName;
		[SerializeField]
		private string m_DisabledSpriteName;
		[SerializeField]
		private CImage m_cImage;
		#endregion
		/// <summary>
		/// 按钮点击事件
		/// </summary>
		[Serializable]
		public class OnCButtonClickedEvent : UnityEvent<CButton>
		{

		};
		/// <summary>
		/// Created together with the component, so listeners can be added through
		/// OnCButtonClickEvent before Awake runs.
		/// </summary>
		private OnCButtonClickedEvent m_onCButtonClickEvent = new OnCButtonClickedEvent();

		public OnCButtonClickedEvent OnCButtonClickEvent { get { return m_onCButtonClickEvent; } }

		protected override void Awake()
		{
			if (m_cImage == null)
			{
				m_cImage = GetComponent<CImage>();
			}
			// Forwards every base click to OnCButtonClickEvent.
			onClick.AddListener(OnButtonClick);
		}

		protected override void OnDestroy()
		{
			// Clears every onClick listener, including any added by other scripts.
			onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Transition mode.
		/// </summary>
		protected override void DoStateTransition(SelectionState state, bool instant)
		{

			Color tintColor;
			string spriteName;
			string triggerName;

			switch (state)
			{
				case SelectionState.Normal:
					tintColor = this.colors.normalColor;
					// Normal passes an empty name to ChangeSprite.
					spriteName = string.Empty;
					triggerName = this.animationTriggers.normalTrigger;
					break;
				case SelectionState.Highlighted:
					tintColor = this.colors.highlightedColor;
					spriteName = m_HighlightedSpriteName;
					triggerName = this.animationTriggers.highlightedTrigger;
					break;
				case SelectionState.Pressed:
					tintColor = this.colors.pressedColor;
					spriteName = m_PressedSpriteName;
					triggerName = this.animationTriggers.pressedTrigger;
					break;
				case SelectionState.Disabled:
					tintColor = this.colors.disabledColor;
					spriteName = m_DisabledSpriteName;
					triggerName = this.animationTriggers.disabledTrigger;
					break;
				default:
					// Any state not listed falls back to black, a null sprite name and an empty
					// trigger. TriggerAnimation ignores the empty trigger.
					tintColor = Color.black;
					spriteName = null;
					triggerName = string.Empty;
					break;
			}
			// Nothing is applied while the object is inactive in the hierarchy.
			if (gameObject.activeInHierarchy)
			{
				switch (this.transition)
				{
					case UnityEngine.UI.Selectable.Transition.ColorTint:
						// The state colour is scaled by colorMultiplier before the fade.
						StartColorTween(tintColor * this.colors.colorMultiplier, instant);
						break;
					case UnityEngine.UI.Selectable.Transition.SpriteSwap:
						DoSpriteSwap(spriteName);
						break;
					case UnityEngine.UI.Selectable.Transition.Animation:
						TriggerAnimation(triggerName);
						break;
				}
			}
		}

		/// <summary>
		/// Starts the color tween.
		/// </summary>
		/// <param name="targetColor">Target color.</param>
		/// <param name="instant">If set to <c>true</c> instant.</param>
		private void StartColorTween(Color targetColor, bool instant)
		{
			if (m_cImage == null)
			{
				return;
			}
			// An instant transition fades over zero seconds. The last two arguments are always
			// passed as true.
			m_cImage.CrossFadeColor(targetColor, instant ? 0f : this.colors.fadeDuration, true, true);
		}

		/// <summary>
		/// Does the sprite swap.
		/// </summary>
		/// <param name="spriteName">Sprite name.</param>
		private void DoSpriteSwap(string spriteName)
		{
			if (m_cImage == null)
			{
				return;
			}
			m_cImage.ChangeSprite(spriteName);
		}

		/// <summary>
		/// Triggers the animation.
		/// </summary>
		/// <param name="triggername">Triggername.</param>
		private void TriggerAnimation(string triggername)
		{
			if (transition != UnityEngine.UI.Selectable.Transition.Animation || this.animator == null || !animator.isActiveAndEnabled || !animator.hasBoundPlayables || string.IsNullOrEmpty(triggername))
			{
				return;
			}

			// All four triggers are cleared first, so a trigger left over from an earlier state
			// cannot fire after the new one.
			this.animator.ResetTrigger(this.animationTriggers.normalTrigger);
			this.animator.ResetTrigger(this.animationTriggers.pressedTrigger);
			this.animator.ResetTrigger(this.animationTriggers.highlightedTrigger);
			this.animator.ResetTrigger(this.animationTriggers.disabledTrigger);

			this.animator.SetTrigger(triggername);
		}

		private void OnButtonClick()
		{
			if (OnCButtonClickEvent != null)
			{
				OnCButtonClickEvent.Invoke(this);
			}
		}
	}
}
