namespace AnimationOrTween
{
	/// <summary>
	/// When set to Toggle, the tween will play forward when state is true (when an object is being shown) and in reverse when state is false (when the object is being hidden).
	/// </summary>

	public enum Direction
	{
		Reverse	= -1,
		Toggle	= 0,
		Forward = 1,
	}

	/// <summary>
	/// Signs match Direction: disable after the tween finishes playing in that direction.
	/// </summary>
	public enum DisableCondition
	{
		DisableAfterReverse	= -1,
		DoNotDisable		= 0,
		DisableAfterForward	= 1,
	}

	/// <summary>
	/// How a tween deals with a disabled target before playing.
	/// </summary>
	public enum EnableCondition
	{
		DoNothing			= 0,
		EnableThenPlay		= 1,
		IgnoreDisabledState	= 2,
	}

	/// <summary>
	/// Input events that can start a tween; the True and False variants fire on only one state of
	/// the event.
	/// </summary>
	public enum Trigger
	{
		OnClick			= 0,
		OnHover			= 1,
		OnPress			= 2,
		OnHoverTrue		= 3,
		OnHoverFalse	= 4,
		OnPressTrue		= 5,
		OnPressFalse	= 6,
		OnActivate		= 7,
		OnActivateTrue	= 8,
		OnActivateFalse	= 9,
		OnDoubleClick	= 10,
		OnSelect		= 11,
		OnSelectTrue	= 12,
		OnSelectFalse	= 13,
	}
}
