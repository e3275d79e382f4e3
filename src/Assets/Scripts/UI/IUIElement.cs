namespace Assets.Scripts.UI
{
	/// <summary>
	/// Initialize sets up state; Show and Close follow.
	/// </summary>
	public interface IUIElement
	{
		/// <summary>
		/// Setup state.
		/// </summary>
		void Initialize();
		/// <summary>
		/// Show.
		/// </summary>
		void Show();
		/// <summary>
		/// Close.
		/// </summary>
		void Close();
	}
}
