namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// The Type Of MiniGames.
	/// </summary>
	public enum MinigameType
	{
		/// <summary>
		/// LocationOverwiew is 0 and the default.
		/// </summary>
		LocationOverwiew,
		BreakingInto,
		ObjectResearch,
		DecryptionPuzzle,
		Fingerprinting,
		FingerprintComparison,
		AssemblyPuzzle
	}
}
