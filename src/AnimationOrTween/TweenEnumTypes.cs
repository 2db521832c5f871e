namespace AnimationOrTween
{
	/// <summary>
	/// The direction that the animation will play. Reverse is backwards.
	/// </summary>

	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }

	/// <summary>
	/// Whether it will be allowed to be re-enabled during play or not
	/// </summary>

	public enum EnableCondition { DoNothing = 0, EnableThenPlay = 1, IgnoreDisabledState = 2, }

	/// <summary>
	/// What action will the animation take when its state gets changed as opposed to simply disabling it
	/// </summary>

	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1, }

	/// <summary>
	/// The input event that starts the animation.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Values are set explicitly, so saved serialized triggers stay tied to the same names.
		/// Keep each existing value when adding entries.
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
