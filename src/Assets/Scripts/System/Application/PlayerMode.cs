namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// The profile mode in which the bot plays at the profile's versus difficulty (LevelHO.StartBot).
	/// </summary>
	public static class PlayerMode
	{
		public const byte VS = 0;
	}
}
