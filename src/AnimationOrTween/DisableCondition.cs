namespace AnimationOrTween
{
	/// <summary>
	/// Whether the animation will disable the game object it's on.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs match Direction: -1 goes with Reverse and 1 with Forward. 0 never disables.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
