namespace Assets.Scripts.System.DataBase.Tools
{
	/// <summary>
	/// Interface for the work with the player profile.
	/// </summary>
	public interface IGameState 
	{
		/// <summary>
		/// Set int value to variable.
		/// </summary>
		void SetState( string key , int value = 1 );
		/// <summary>
		/// Set float value to variable.
		/// </summary>
		void SetState( string key , float value );
		/// <summary>
		/// Set string value to variable.
		/// </summary>
		void SetState( string key , string value );
		/// <summary>
		/// Get int value from variable.
		/// </summary>
		int GetStateIntValue( string key , int defaultValue = 0 );
		/// <summary>
		/// Get float value from variable.
		/// </summary>
		float GetStateFloatValue( string key , float defaultValue = 0.0f );
		/// <summary>
		/// Get string value from variable.
		/// </summary>
		string GetStateStringValue( string key );

		/// <summary>
		/// Checks if the state key exists.
		/// </summary>
		bool HasKey(string key);
	}
}
