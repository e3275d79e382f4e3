namespace Assets.Scripts.Tools
{
	public static class TutorialScript
	{
		/// <summary>
		/// Indexes of the tutorial arrows in TaskWindow.m_arrows.
		/// </summary>
		public enum ArrowDirection
		{
			LEFT,
			DOWN,
			UP,
			RIGHT
		}
	}
}
