/*
 * Holds one player profile's name, avatar index, score, mode, three counters, audio volumes,
 * difficulty, display flags and a list of state keys, with a plain get/set property per field and
 * no validation. The field initializers and the parameterless constructor give the same defaults:
 * an empty name, avatar index -1, volumes 0.7, difficulty 1, full screen on and an empty state-key
 * list. The full constructor stores every value as given.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Model.Profile
{
	public class Profile : IProfile
	{
		private string m_name = string.Empty;
		/// <summary>
		/// -1 is the default until a constructor or AvatarIndex sets another value, and the
		/// property returns it unchanged, so code that indexes with it must handle the negative
		/// value.
		/// </summary>
		private int m_indexAvatar = -1;
		private float m_score;
		private byte m_mode;
		private int m_wotchCount;
		private int m_hintCount;
		private int m_eraseCount;
		private float m_musicVolume = 0.7f;
		private float m_soundVolume = 0.7f;
		private float m_vSDifficulty = 1f;
		private bool m_isFullScreen = true;
		private bool m_isSystemCursor;
		private List<string> m_stateKeys;

		/// <summary>
		/// The list of state keys is kept as the same reference the caller passed in, not copied.
		/// </summary>
		public Profile(string name, int inderxAvatar, float score, byte mode,
			int wotchCount, int hintCount, int eraseCount, float musicVolume, float soundVolume, float vSDifficulty,
			bool isFullScreen, bool isSystemCursor, List<string> satateKes)
		{
			m_name = name;
			m_indexAvatar = inderxAvatar;
			m_score = score;
			m_mode = mode;
			m_wotchCount = wotchCount;
			m_hintCount = hintCount;
			m_eraseCount = eraseCount;
			m_musicVolume = musicVolume;
			m_soundVolume = soundVolume;
			m_vSDifficulty = vSDifficulty;
			m_isFullScreen = isFullScreen;
			m_isSystemCursor = isSystemCursor;
			m_stateKeys = satateKes;
		}

		/// <summary>
		/// Restates the field-initializer defaults and creates a fresh state-key list, so
		/// ProfileState is not null after this constructor; the full constructor stores whatever
		/// list it is passed, null included.
		/// </summary>
		public Profile()
		{
			m_name = string.Empty;
			m_indexAvatar = -1;
			m_score = 0f;
			m_mode = 0;
			m_wotchCount = 0;
			m_hintCount = 0;
			m_eraseCount = 0;
			m_musicVolume = 0.7f;
			m_soundVolume = 0.7f;
			m_vSDifficulty = 1f;
			m_isFullScreen = true;
			m_isSystemCursor = false;
			m_stateKeys = new List<string>();
		}
		public string ProfileName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public float Score
		{
			get { return m_score; }
			set { m_score = value; }
		}

		public byte Mode
		{
			get { return m_mode; }
			set { m_mode = value; }
		}

		public int WotchCount
		{
			get { return m_wotchCount; }
			set { m_wotchCount = value; }
		}

		public int HintCount
		{
			get { return m_hintCount; }
			set { m_hintCount = value; }
		}

		public int EraseCount
		{
			get { return m_eraseCount; }
			set { m_eraseCount = value; }
		}

		public float MusicVolume
		{
			get { return m_musicVolume; }
			set { m_musicVolume = value; }
		}

		public float SoundVolume
		{
			get { return m_soundVolume; }
			set { m_soundVolume = value; }
		}

		public float VSDifficulty
		{
			get { return m_vSDifficulty; }
			set { m_vSDifficulty = value; }
		}

		public bool IsFullScreen
		{
			get { return m_isFullScreen; }
			set { m_isFullScreen = value; }
		}

		public bool IsSystemCursor
		{
			get { return m_isSystemCursor; }
			set { m_isSystemCursor = value; }
		}

		/// <summary>
		/// The getter returns the stored list itself, so adding to or removing from it changes this
		/// profile; the setter replaces the reference without copying.
		/// </summary>
		public List<string> ProfileState
		{
			get { return m_stateKeys; }
			set { m_stateKeys = value; }
		}

		public int AvatarIndex
		{
			get { return m_indexAvatar; }
			set { m_indexAvatar = value; }
		}
	}
}
