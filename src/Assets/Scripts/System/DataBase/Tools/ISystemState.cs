/*
 * Contract for saving and loading player profiles by name. It also keeps the list of profile names
 * and the last used profile name, which can be read, set and deleted separately from the profiles
 * themselves.
 */
using Assets.Scripts.System.DataBase.Model.Profile;
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Tools
{
	public interface ISystemState
	{
		void SetProfileNames( List<string> namesProfiles );
		List<string> GetProfileNames();
		bool HesProfile();
		Profile GetProfile( string profileName );
		void SetProfile( Profile profil  );
		void DeleteProfile( string name );
		void DeleteLastProfileName();
		string GetLastName();
		void SetLastName( string nameProfile );
	}
}
