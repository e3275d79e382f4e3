namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// Sorting box kinds, parsed by name from the level's box1..box4 attributes; the value is the
	/// box's index, so none stays last.
	/// </summary>
	public enum BoxType
	{
		Sand,
		Wood,
		Metal,
		Glass,
		Paper,
		none
	}
}
