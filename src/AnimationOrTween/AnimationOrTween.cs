/*
 * Declares shared enums for trigger events, enable and disable conditions, and play direction. In
 * DisableCondition and Direction, -1 stands for reverse and 1 for forward.
 */
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,

		OnHover,

		OnPress,

		OnHoverTrue,

		OnHoverFalse,

		OnPressTrue,

		OnPressFalse,

		OnActivate,

		OnActivateTrue,

		OnActivateFalse,

		OnDoubleClick,

		OnSelect,

		OnSelectTrue,

		OnSelectFalse,

	}

	public enum EnableCondition
	{
		DoNothing,

		EnableThenPlay,

		IgnoreDisabledState,
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,

		DoNotDisable = 0,

		DisableAfterForward = 1,
	}

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
} // namespace AnimationOrTween
