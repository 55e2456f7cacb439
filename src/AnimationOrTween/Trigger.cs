namespace AnimationOrTween
{
	/// <summary>
	/// What will trigger the animation.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// There are no explicit values. Members count up from 0 in order, so inserting one shifts
		/// every later value.
		/// </summary>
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
}
