namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// Profile modes as the match-three level reads them: 0 timeless, 1 moves count down.
	/// </summary>
	public static class GameMode
	{
		public const byte STORY = 0;
		public const byte Arcade = 1;
	}
}
