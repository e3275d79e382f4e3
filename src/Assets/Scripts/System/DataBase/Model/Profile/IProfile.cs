using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Model.Profile
{
	/// <summary>
	/// Every member is get-only, so no profile can be changed through this interface.
	/// </summary>
	public interface IProfile
	{
		/// <summary>
		/// The name of the Profile.
		/// </summary>
		string ProfileName { get; }
		/// <summary>
		/// The Index of the Avatar Image
		/// </summary>
		int AvatarIndex { get; }
		/// <summary>
		/// The score in the game.
		/// </summary>
		float Score { get; }
		/// <summary>
		/// The game mode
		/// </summary>
		byte Mode { get; }
		/// <summary>
		///  Wotch count
		/// </summary>
		int WotchCount { get; }
		/// <summary>
		///Hint count
		/// </summary>
		int HintCount { get; }
		/// <summary>
		///Erase count
		/// </summary>
		int EraseCount { get; }
		/// <summary>
		/// Volume of the music
		/// </summary>
		float MusicVolume { get; }
		/// <summary>
		/// Volume of the Sound
		/// </summary>
		float SoundVolume { get; }
		/// <summary>
		/// The difficulty of versus mode.
		/// </summary>
		float VSDifficulty { get; }
		/// <summary>
		/// Is full screen (on/off)
		/// </summary>
		bool IsFullScreen { get; }
		/// <summary>
		/// on/of system cursor
		/// </summary>
		bool IsSystemCursor { get; }
		/// <summary>
		/// Player Profile State List
		/// </summary>
		List<string> ProfileState { get; }
	}
}
