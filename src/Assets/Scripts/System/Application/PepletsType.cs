namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// The list of the pepletss states.
	/// </summary>
	public enum PepletsType
	{
		/// <summary>
		/// Each value equals its suffix, for example Peplet3 is 3.
		/// </summary>
		Peplet0,
		Peplet1,
		Peplet2,
		Peplet3,
		Peplet4,
		Peplet5,
		Peplet6
	}
}
