namespace AnimationOrTween
{
	/// <summary>
	/// Direction in which tweens will be applied to objects.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Unity serializes enum fields as integers, so these explicit values must stay fixed for
		/// saved settings to keep their meaning.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Whether tweens will be disabled once animation is complete.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The values match Direction numerically: -1 reverse, 0 neither, 1 forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do if a tweener is already enabled when its event fires
	/// </summary>
	public enum EnableCondition
	{
		DoNothing = 0,              // Do nothing -- just continue animating
		EnableThenPlay = 1,         // Enable the animation, activating a part of the panel if necessary
		IgnoreDisabledState = 2,    // Don't disable the state when reverse animation is finished
	}

	/// <summary>
	/// Event trigger condition, when to apply the tween's values to objects.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Hover, press, activate and select each have a general trigger plus True and False
		/// variants. For example, OnHover is 1, OnHoverTrue is 3 and OnHoverFalse is 4.
		/// </summary>
		OnClick = 0,
		OnHover = 1,
		OnPress = 2,
		OnHoverTrue = 3,
		OnHoverFalse = 4,
		OnPressTrue = 5,
		OnPressFalse = 6,
		OnActivate = 7,
		OnActivateTrue = 8,
		OnActivateFalse = 9,
		OnDoubleClick = 10,
		OnSelect = 11,
		OnSelectTrue = 12,
		OnSelectFalse = 13,
	}
}
