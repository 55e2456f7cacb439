namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the game object the animation was attached to is disabled when the script gets a call to play.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, so a field that is never set reads as DoNothing.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
