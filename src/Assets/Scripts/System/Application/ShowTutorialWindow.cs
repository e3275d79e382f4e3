namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// Type of tutorial Window.
	/// </summary>
	public enum ShowTutorialWindow
	{
		/// <summary>
		/// Top is 0 and the default.
		/// </summary>
		Top,
		Bottom,
		Big
	}
}
