namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// The type of the showable element in current time.
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// Values follow declaration order from 0; HoElement is the default.
		/// </summary>
		HoElement,
		HoElementBig,
		HoElementSmol,

		Cristal,
		List,
		Bomb,
		MemoryItem,
		Peplet,
		MatchThreeCell,
		MatchThreeItem
	}
}
