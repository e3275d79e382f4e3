/*
 * Stores player profiles and each profile's game state in Unity PlayerPrefs. Each per-profile
 * value lives under a key made of a profile name, '_' and a value name taken from the global
 * constants; the SetState/GetState methods prefix the caller's key with the name of the profile
 * that is current at call time. Lists are stored as single strings. The profile-name list and each
 * profile's list of state keys are joined with '|' and split back into lists without duplicates.
 * SetState adds every new full key to the current profile's ProfileState and re-saves that list,
 * which is how DeleteProfile later finds those keys. Most writers call PlayerPrefs.Save at once.
 */
namespace Assets.Scripts.System.DataBase.Tools {
    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.DataBase.Model.Profile;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using UnityEngine;

    public class GameState : ISystemState, IGameState {
		/// <summary>
		/// Joins a profile name to a value name, so profile "P1" and key "Level" give the
		/// PlayerPrefs key "P1_Level".
		/// </summary>
		private char m_separator = '_';
        /// <summary>
        /// Delimits items when a list is flattened into one string, so an item that itself contains
        /// '|' comes back as two items when read.
        /// </summary>
        private char m_separatorFrom = '|';

        /// <summary>
        /// The name list is a global key with no profile prefix, and a missing key gives an empty
        /// list rather than null.
        /// </summary>
        public List<string> GetProfileNames() {
            return this.ConvertStringToList(PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES, string.Empty));
        }

        /// <summary>
        /// The full key depends on which profile is current when this is called, and defaultValue
        /// is returned when that key was never written.
        /// </summary>
        public float GetStateFloatValue(string key, float defaultValue = 0.0f) {
            return PlayerPrefs.GetFloat(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, defaultValue);
		}
		
		public int GetStateIntValue(string key, int defaultValue = 0) {
            return PlayerPrefs.GetInt(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, defaultValue);
        }

        /// <summary>
        /// Unlike the int and float readers, this takes no default and returns an empty string for
        /// a missing key.
        /// </summary>
        public string GetStateStringValue(string key) {
            return PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, string.Empty);
        }

        /// <summary>
        /// Overwrites the whole stored list, so passing a shorter list drops names from storage.
        /// </summary>
        public void SetProfileNames(List<string> nameProfiles) {
            PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES, this.ConvertListToString(nameProfiles));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Order matters. The prefixed key is first added to ProfileState, but only if absent, so
        /// the list stays free of duplicates. Then the value is written, and then the key list is
        /// persisted, so DeleteProfile can later delete the key exactly as stored.
        /// SaveProfileStates already calls Save, so the final Save is a second flush.
        /// </summary>
        public void SetState(string key, int value) {
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Contains(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key)) {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key);
            }
			
            PlayerPrefs.SetInt(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, value);
            this.SaveProfileStates(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same steps as the int overload, writing the value as a PlayerPrefs float.
        /// </summary>
        public void SetState(string key, float value) {
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Contains(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key)) {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key);
            }

            PlayerPrefs.SetFloat(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, value);
            this.SaveProfileStates(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same steps as the int overload, writing the value as a PlayerPrefs string.
        /// </summary>
        public void SetState(string key, string value) {
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Contains(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key)) {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key);
            }

            PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key, value);
            this.SaveProfileStates(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A name that was never saved still yields a filled Profile built from defaults. Avatar is
        /// -1, score 0, mode 1, the PLAYER_WOTCH_COUNT value 0, hints and erases 5, both volumes
        /// 0.7, VS difficulty 1.0, full screen takes the current Screen.fullScreen state, and the
        /// system cursor is false.
        /// </summary>
        public Profile GetProfile(string profileName) {
            if (!string.IsNullOrEmpty(profileName)) {
                // Mode is kept as an int and cast to byte, so stored values outside 0–255 wrap.
                // The two flags are stored as ints, and any non-zero value reads back as true.
                return new Profile(profileName,
                    PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_AVATAR, -1),
                    PlayerPrefs.GetFloat(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE, 0f),
                    (byte)PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE, 1),
                    PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT, 0),
                    PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT, 5),
                    PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT, 5),
                    PlayerPrefs.GetFloat(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME, 0.7f),
                    PlayerPrefs.GetFloat(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME, 0.7f),
                    PlayerPrefs.GetFloat(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY, 1.0f),
                    Convert.ToBoolean(PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN, Convert.ToInt16(Screen.fullScreen))),
                    Convert.ToBoolean(PlayerPrefs.GetInt(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_SYSTEMCURSOR, 0)),
                    this.ConvertStringToList(PlayerPrefs.GetString(profileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS, string.Empty)));
            }

            // A null or empty name skips every PlayerPrefs read.
            return new Profile();
        }

        /// <summary>
        /// Writes every field under the profile's own name and stores the booleans as 0 or 1. It
        /// does not touch the profile-name list, so SetProfileNames is needed to make the profile
        /// appear in GetProfileNames.
        /// </summary>
        public void SetProfile(Profile profile) {
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_AVATAR, profile.AvatarIndex);
            PlayerPrefs.SetFloat(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE, profile.Score);
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE, profile.Mode);
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT, profile.WotchCount);
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT, profile.HintCount);
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT, profile.EraseCount);
            PlayerPrefs.SetFloat(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME, profile.MusicVolume);
            PlayerPrefs.SetFloat(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME, profile.SoundVolume);
            PlayerPrefs.SetFloat(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY, profile.VSDifficulty);
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN, Convert.ToInt16(profile.IsFullScreen));
            PlayerPrefs.SetInt(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_SYSTEMCURSOR, Convert.ToInt16(profile.IsSystemCursor));
            PlayerPrefs.SetString(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS, this.ConvertListToString(profile.ProfileState));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Writes only the state-key list, under the given profile's name, which need not be the
        /// current profile.
        /// </summary>
        public void SaveProfileStates(IProfile profile) {
            PlayerPrefs.SetString(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS, this.ConvertListToString(profile.ProfileState));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// True once the profile-name list has ever been written, even if it was written as an
        /// empty list.
        /// </summary>
        bool ISystemState.HesProfile() {
            return PlayerPrefs.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES);
        }

        /// <summary>
        /// Checks the key under the current profile's prefix, the same key the GetState readers
        /// use.
        /// </summary>
        bool IGameState.HasKey(string key) {
            return PlayerPrefs.HasKey(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + this.m_separator + key);
        }

        /// <summary>
        /// Reloads the profile from storage to learn its state keys. Those keys already carry the
        /// profile prefix, so they are deleted exactly as stored. The profile-name list and the
        /// last-name key are left unchanged.
        /// </summary>
        public void DeleteProfile(string nameProfile) {
            Profile profile = this.GetProfile(nameProfile);
            foreach (string key in profile.ProfileState) {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_SYSTEMCURSOR);
            PlayerPrefs.DeleteKey(profile.ProfileName + this.m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Unlike the setters here, this does not call PlayerPrefs.Save.
        /// </summary>
        public void DeleteLastProfileName () {
            PlayerPrefs.DeleteKey(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME);
        }

        /// <summary>
        /// Returns an empty string when no last name was stored.
        /// </summary>
        public string GetLastName () {
            return PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME, string.Empty);
        }

        public void SetLastName (string nameProfile) {
            PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME, nameProfile);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Puts '|' between items but not after the last one, so ["a","b","c"] becomes "a|b|c" and
        /// an empty list becomes "". A null list throws on Count.
        /// </summary>
        private string ConvertListToString(List<string> state) {
            StringBuilder stringBuilder = new StringBuilder();
            int i = 0;
            if (state.Count > 0) {
                foreach (string actual in state) {
                    stringBuilder.Append(actual);
                    // i counts items by hand, so the separator is skipped only after the final
                    // item.
                    if (i != state.Count - 1) {
                        stringBuilder.Append(this.m_separatorFrom);
                    }
                    ++i;
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reverses ConvertListToString. Null or empty input gives an empty list, and repeated
        /// items keep only their first occurrence, so "a|b|a" gives ["a","b"]. Empty segments
        /// survive, so "a||b" gives ["a","","b"].
        /// </summary>
        private List<string> ConvertStringToList(string str) {
            if (string.IsNullOrEmpty(str)) {
                return new List<string>();
            }
            List<string> list = new List<string>();
            string[] source = str.Split(this.m_separatorFrom);
            foreach (string item in source) {
                if (!list.Contains(item)) {
                    list.Add(item);
                }
            }
            return list;
        }
    } 
}
