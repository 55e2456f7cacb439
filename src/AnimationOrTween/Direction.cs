namespace AnimationOrTween
{
	/// <summary>
	/// Animation.Direction to be played. Toggle assumes that the animation is currently at the beginning.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Negating a value swaps Reverse and Forward. Toggle is 0, so negating it leaves it
		/// unchanged.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
