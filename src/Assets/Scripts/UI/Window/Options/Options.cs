/*
 * Loads the current profile's music and sound volume, VS difficulty, full-screen and system-cursor
 * settings into the window's controls on Initialize, then forwards each later control change to
 * the event holder as it happens. The profile volumes read at open are kept so that switching a
 * mute toggle back on restores them. Saving is requested only from OnOkButtonClick. If the VS
 * slider moved during this visit and a level is loaded, a yes/no dialog is shown, and its confirm
 * action reloads the level and closes every window.
 */
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.UI.Window.Options
{
	public class Options : ObjectWindow
	{
		[SerializeField]
		private Slider m_musicSlider;

		[SerializeField]
		private Slider m_soundSlider;

		[SerializeField]
		private Slider m_vSSlider;

		[SerializeField]
		private GameObject m_vSSliderContainer;

		[SerializeField]
		private GameObject m_botDifficultyArrow;

		[SerializeField]
		private Toggle m_fullScreenToggle;

		[SerializeField]
		private Toggle m_systemPointerToggle;

		[SerializeField]
		private Toggle m_soundToggle;

		[SerializeField]
		private Toggle m_musicToggle;

		[SerializeField]
		private Button m_difficultyButton;

		private float m_startMusicVolumeValue = 0.7f;

		private float m_startSoundVolumeValue = 0.7f;

		private float m_startVSDifficultyValue = 1f;

		private bool m_startIsFullScreenValue = true;

		private bool m_botDifficultyChanged;

		public override void Initialize()
		{
			base.Initialize();
			// The difficulty button can be pressed only once the FIRST_ENTER key exists in the
			// game state.
			m_difficultyButton.interactable = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_ENTER);
			// These snapshots feed OnSoundToggleChange and OnMusicToggleChange, which restore them
			// when a muted channel is switched back on.
			m_startMusicVolumeValue = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.MusicVolume;
			m_startSoundVolumeValue = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.SoundVolume;
			m_musicSlider.value = m_startMusicVolumeValue;
			m_soundSlider.value = m_startSoundVolumeValue;
			m_vSSlider.value = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.VSDifficulty;
			m_fullScreenToggle.isOn = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.IsFullScreen;
			m_systemPointerToggle.isOn = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.IsSystemCursor;
			m_startVSDifficultyValue = m_vSSlider.value;
			m_startIsFullScreenValue = m_fullScreenToggle.isOn;
			// Mute toggles are derived from the sliders, so a stored volume of exactly 0 opens
			// with the toggle off.
			m_soundToggle.isOn = m_soundSlider.value > 0f;
			m_musicToggle.isOn = m_musicSlider.value > 0f;
			m_vSSliderContainer.SetActive(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == PlayerMode.VS);
			// The arrow appears at most once: it needs BOT_NEED_SHOW_ARROW, and BOT_ARROW_SHOWN is
			// written here so later opens take the else branch.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.BOT_NEED_SHOW_ARROW) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.BOT_ARROW_SHOWN))
			{
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.BOT_ARROW_SHOWN, 1);
				m_botDifficultyArrow.SetActive(value: true);
			}
			else
			{
				m_botDifficultyArrow.SetActive(value: false);
			}
			// Cleared last because assigning m_vSSlider.value above can fire OnVSSliderChange, if
			// it is wired to the slider's change event, and set the flag.
			m_botDifficultyChanged = false;
		}

		public void OnOkButtonClick()
		{
			ApplicationContainer.Instance.EventHolder.OnSaveProfile();
			// The reload prompt needs both a moved VS slider and a loaded current level. Otherwise
			// the window simply closes after the save request.
			if (m_botDifficultyChanged && ApplicationContainer.Instance.LevelController != null && ApplicationContainer.Instance.LevelController.CurrentLevel != null)
			{
				ApplicationContainer.Instance.UIController.ShowYesNoDialog(ScriptLocalization.common.Change_difficulty_message, delegate
				{
					ApplicationContainer.Instance.EventHolder.OnReloadButtonClick();
					ApplicationContainer.Instance.EventHolder.OnCloseAllWindows();
				});
			}
			else
			{
				ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
			}
		}

		public void OnCloseButtonClick()
		{
			ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
		}

		public void OnMusicVolumeChange()
		{
			ApplicationContainer.Instance.EventHolder.OnSetMusicVolume(m_musicSlider.value);
			m_musicToggle.isOn = m_musicSlider.value > 0f;
		}

		public void OnSoundVolumeChange()
		{
			ApplicationContainer.Instance.EventHolder.OnSetSoundVolume(m_soundSlider.value);
			m_soundToggle.isOn = m_soundSlider.value > 0f;
		}

		public void OnVSSliderChange()
		{
			// Any change of the VS slider marks the difficulty as changed, even one that ends back
			// on the starting value.
			m_botDifficultyChanged = true;
			ApplicationContainer.Instance.EventHolder.OnSetVSDifficulty(m_vSSlider.value);
		}

		public void OnFullScreenChange()
		{
			ApplicationContainer.Instance.EventHolder.OnSetFullScreen(m_fullScreenToggle.isOn);
		}

		public void OnSystemCursorChange()
		{
			ApplicationContainer.Instance.EventHolder.OnSetSystemCursor(m_systemPointerToggle.isOn);
		}

		public void OnSoundToggleChange()
		{
			if (m_soundToggle.isOn)
			{
				// Restores the volume from when the window opened. For example, 0.4 at open comes
				// back as 0.4, while 0 at open comes back as 0.7 so that switching on is audible.
				if ((double)m_startSoundVolumeValue == 0.0)
				{
					m_soundSlider.value = 0.7f;
				}
				else
				{
					m_soundSlider.value = m_startSoundVolumeValue;
				}
			}
			else
			{
				m_soundSlider.value = 0f;
			}
			// The volume is reported here as well, so the audio follows the toggle even if the
			// slider's own change event does not fire.
			ApplicationContainer.Instance.EventHolder.OnSetSoundVolume(m_soundSlider.value);
		}

		public void OnMusicToggleChange()
		{
			if (m_musicToggle.isOn)
			{
				if ((double)m_startMusicVolumeValue == 0.0)
				{
					m_musicSlider.value = 0.7f;
				}
				else
				{
					m_musicSlider.value = m_startMusicVolumeValue;
				}
			}
			else
			{
				m_musicSlider.value = 0f;
			}
			ApplicationContainer.Instance.EventHolder.OnSetMusicVolume(m_musicSlider.value);
		}

		public void OnChangeDifficulty()
		{
			ApplicationContainer.Instance.EventHolder.OnOKGameModeSelectClick();
		}
	}
}
