/*
 * Keeps the list of profile names, the active profile's name and its loaded profile object, all
 * backed by a GameState store, and changes them only in response to events on the application's
 * shared event holder. The constructor subscribes every handler first and then loads the names,
 * the last-used name and that profile from the store. The switch, add and delete handlers update
 * the in-memory list and the store, then raise follow-up events so listeners refresh the name,
 * list and progress. The setter handlers write into the current profile object; some store it at
 * once, others leave it in memory until a save handler stores it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.DataBase.Model.Profile;
using Assets.Scripts.System.DataBase.Tools;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Model.Profile {
	public class ProfilesContainer {
		private List<string> m_profilesNames = new List<string> ();
		private string m_curentProfileName = string.Empty;
		/// <summary>
		/// Every setter handler dereferences this object, so it must be non-null before any of
		/// those events fire.
		/// </summary>
		private Profile m_currentProfile;
		/// <summary>
		/// Created in Initialize; every read and write of names, the last-used name and profile
		/// data goes through it.
		/// </summary>
		private ISystemState m_systemState;

		public ProfilesContainer () {

			this.InitEvents ();
			this.Initialize ();
		}

		public List<string> ProfilesNames {
			get {
				return this.m_profilesNames;
			}
		}

		public string CurrentProfileNmae {
			get {
				return this.m_curentProfileName;
			}
		}

		/// <summary>
		/// Returns the same object the handlers mutate, typed as the IProfile interface.
		/// </summary>
		public IProfile CurrentProfile {
			get {
				return this.m_currentProfile;
			}
		}

		/// <summary>
		/// Loads the named profile, records it as last used, then raises events in order, ending
		/// with the profile-changed notification. DeleteProfile calls this with an empty string
		/// when no profiles remain.
		/// </summary>
		private void ChangeProfile (string profileName) {

			this.m_curentProfileName = profileName;
			// Loaded before the events are raised because the full-screen and cursor events read
			// their flags from it.
			this.m_currentProfile = this.m_systemState.GetProfile (this.m_curentProfileName);
			this.m_systemState.SetLastName (profileName);
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetNewProfileName (this.m_curentProfileName);
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnReloadProfileLis ();
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnReloadProgres ();
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetFullScreen (this.m_currentProfile.IsFullScreen);
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetSystemCursor (this.m_currentProfile.IsSystemCursor);
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnProfileChanged ();
		}

		/// <summary>
		/// Returns true for a new name, which is appended, written to the store with the whole list
		/// and made current; unlike ChangeProfile it raises no full-screen or cursor event. Name
		/// matching uses List.Contains with default string equality, so "Ann" and "ann" count as
		/// different names.
		/// </summary>
		private bool AddProfile (string nameProfile) {

			if (!this.m_profilesNames.Contains (nameProfile)) {

				this.m_profilesNames.Add (nameProfile);
				this.m_systemState.SetProfileNames (this.m_profilesNames);
				this.m_curentProfileName = nameProfile;
				this.m_systemState.SetLastName (nameProfile);
				this.m_currentProfile = this.m_systemState.GetProfile (this.m_curentProfileName);
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetNewProfileName (this.m_curentProfileName);
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnReloadProfileLis ();
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnReloadProgres ();
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnProfileChanged ();
				return true;
			} else {

				// Duplicate name: a localized dialog is shown, and its callback raises the event
				// that sets the game's paused flag to false.
				Singleton<Application.ApplicationContainer>.Instance.UIController.ShowMessageDialog (LocalizationManager.GetTranslation ("common/profile_exists"), () => {
					Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetGamePaused (false);
				});
				return false;
			}
		}

		/// <summary>
		/// After removal the last name left in the list becomes current; with [A, B, C], deleting C
		/// switches to B and deleting A switches to C.
		/// </summary>
		private void DeleteProfile (string name) {

			this.m_systemState.DeleteProfile (name);
			// Remove does nothing for an unknown name, but the store delete and the profile switch
			// below still run.
			this.m_profilesNames.Remove (name);
			this.m_systemState.SetProfileNames (this.m_profilesNames);

			if (this.m_profilesNames.Count == 0) {
				
				this.m_systemState.DeleteLastProfileName ();
				this.ChangeProfile (string.Empty);
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnChangeProgressType (Application.ProgresType.HiddenObject);
				Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSplashScreenComplete ();
			} else {

				this.ChangeProfile (this.m_profilesNames [this.m_profilesNames.Count - 1]);
			}
		}

		/// <summary>
		/// The three counts overwrite the profile's values, while score is added to the running
		/// total: 120 stored plus 30 gives 150. The result is then written to the store.
		/// </summary>
		private void SaveProfileData (int hintCount, int eraseCount, int wotchCount, float score) {

			this.m_currentProfile.HintCount = hintCount;
			this.m_currentProfile.EraseCount = eraseCount;
			this.m_currentProfile.WotchCount = wotchCount;
			this.m_currentProfile.Score += score;
			this.m_systemState.SetProfile (this.m_currentProfile);
		}

		/// <summary>
		/// Only the in-memory profile changes here; a save handler stores it later.
		/// </summary>
		private void SetMode (byte mode) {

			this.m_currentProfile.Mode = mode;
		}

		private void SetMusicVolume (float volume) {

			this.m_currentProfile.MusicVolume = volume;
			// The audio controller gets the new volume immediately, not only the profile.
			Singleton<Application.ApplicationContainer>.Instance.AudioController.SetMusicVolume (volume);
		}

		private void SetSoundVolume (float volume) {

			this.m_currentProfile.SoundVolume = volume;
			Singleton<Application.ApplicationContainer>.Instance.AudioController.SetSoundVolume (volume);
		}

		private void SetVSDifficulty (float value) {

			this.m_currentProfile.VSDifficulty = value;
		}

		private void SaveProfile () {

			this.m_systemState.SetProfile (this.m_currentProfile);
		}

		/// <summary>
		/// Screen is touched only when its state differs from the requested flag. Leaving full
		/// screen divides each dimension of the current resolution by 1.25 and truncates, so
		/// 1920×1080 becomes a 1536×864 window.
		/// </summary>
		private void SetFullScreen (bool value) {

			this.m_currentProfile.IsFullScreen = value;

			if (Screen.fullScreen != value) {

				Screen.fullScreen = value;

				if (value) {

					Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
				} else {

					var koefficient = 1.25f;

					Screen.SetResolution ((int)(Screen.currentResolution.width / koefficient), (int)(Screen.currentResolution.height / koefficient), false);
				}
			}
		}

		private void SetSystemCursor (bool value) {

			this.m_currentProfile.IsSystemCursor = value;
			// Called after the flag is set on the current profile.
			Singleton<Application.ApplicationContainer>.Instance.SetDefaultCursor ();
		}

		private void InitEvents () {

			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnChangeProfileEvents += this.ChangeProfile;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnAddNewProfileEvent += this.AddProfile;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnDeleteProfileEvent += this.DeleteProfile;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSaveProfileNewDataEvent += this.SaveProfileData;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetModeEvent += this.SetMode;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetMusicVolumeEvent += this.SetMusicVolume;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetSoundVolumeEvent += this.SetSoundVolume;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetVSDifficultyEvent += this.SetVSDifficulty;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetFullScreenEvent += this.SetFullScreen;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetSystemCursorEvent += this.SetSystemCursor;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetAvatarIndexEvent += this.SetAvatarIndex;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSetHintCountEvent += this.SetHintCount;
			Singleton<Application.ApplicationContainer>.Instance.EventHolder.OnSaveProfileEvent += this.SaveProfile;
		}

		/// <summary>
		/// Loads from the new store the profile names, the last-used name and the profile stored
		/// under that name.
		/// </summary>
		private void Initialize () {

			this.m_systemState = new GameState ();
			this.m_profilesNames = this.m_systemState.GetProfileNames ();
			this.m_curentProfileName = this.m_systemState.GetLastName ();
			this.m_currentProfile = this.m_systemState.GetProfile (this.m_curentProfileName);
		}

		/// <summary>
		/// This handler and SetHintCount store the profile immediately after changing it.
		/// </summary>
		private void SetAvatarIndex (int index) {

			this.m_currentProfile.AvatarIndex = index;
			this.m_systemState.SetProfile (this.m_currentProfile);
		}

		private void SetHintCount (int hintCount) {

			this.m_currentProfile.HintCount = hintCount;
			this.m_systemState.SetProfile (this.m_currentProfile);
		}
	}
}
