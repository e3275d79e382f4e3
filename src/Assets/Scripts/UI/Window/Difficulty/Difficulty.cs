/*
 * Lets the player pick one of three modes, kept in m_isMod as 0, 1 or 2 and shown on three
 * toggles. Initialize fills the easy and hard labels and descriptions from localized strings
 * chosen by the current progress type, then sets the toggles from the current profile's Mode.
 * TimedChecked reads the toggles back into m_isMod. The OK handler compares m_isMod with the
 * profile's mode and checks the FIRST_ENTER game-state key to choose what to do: close, ask for
 * confirmation during a running level, apply the mode, or start the first-play sequence.
 */
namespace Assets.Scripts.UI.Window.Difficulty
{
	using UnityEngine;
	using UnityEngine.UI;

	using Assets.Scripts.System.Application;

	public class Difficulty : ObjectWindow
	{
		[SerializeField]
		private Toggle m_Timed;
		[SerializeField]
		private Toggle m_Timeless;
		[SerializeField]
		private Toggle m_hard;

		[SerializeField]
		private Text m_lableEase;
		[SerializeField]
		private Text m_discriptionEase;
		[SerializeField]
		private Text m_lableHard;
		[SerializeField]
		private Text m_discriptionHard;

		/// <summary>
		/// 0 - легкий режим
		/// 1 - обычный режим
		/// 2 - тяжелый режим
		///	</summary>
		private byte m_isMod = 1;

		public override void Initialize()
		{
			// Hidden-object progress uses one set of texts and any other progress type uses the M3
			// set; in both cases only the easy and hard label pairs are rewritten.
			if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.HiddenObject)
			{
				this.m_lableEase.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_Easy;
				this.m_discriptionEase.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_easyl_description;
				this.m_lableHard.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_normal;
				this.m_discriptionHard.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_normal_description;
			}
			else
			{
				this.m_lableEase.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_M3_Easy;
				this.m_discriptionEase.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_M3_easyl_description;
				this.m_lableHard.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_M3_normal;
				this.m_discriptionHard.text = I2.Loc.ScriptLocalization.Difficulty.Difficulty_M3_normal_description;

			}
			this.m_isMod = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode;
			// Each known mode turns on exactly one toggle; a Mode outside 0–2 leaves the toggles
			// as they were.
			switch (this.m_isMod)
			{
				case 0:
					this.m_Timed.isOn = false;
					this.m_hard.isOn = false;
					this.m_Timeless.isOn = true;
					break;
				case 1:
					this.m_Timed.isOn = true;
					this.m_hard.isOn = false;
					this.m_Timeless.isOn = false;
					break;
				case 2:
					this.m_Timed.isOn = false;
					this.m_hard.isOn = true;
					this.m_Timeless.isOn = false;
					break;
			}
			base.Initialize();
		}

		public void OnOkButtonClick()
		{
			// Not the first entry and the mode is unchanged: there is nothing to apply, so the
			// window just closes.
			if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER) && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == this.m_isMod)
			{
				Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
				return;
			}

			// A mode change during a running level asks for confirmation first. On Yes the mode is
			// set and saved, the level reloads and all windows close; on No nothing changes.
			if (Singleton<ApplicationContainer>.Instance.LevelController != null
				&& Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel != null
				&& Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode != this.m_isMod)
			{
				Singleton<ApplicationContainer>.Instance.UIController.ShowYesNoDialog(I2.Loc.ScriptLocalization.common.Change_difficulty_message, 
					delegate()
				{
					// The mode is set first, so the profile save and the level reload run after it
					// already holds the new value.
					Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMode(this.m_isMod);
					Singleton<ApplicationContainer>.Instance.EventHolder.OnSaveProfile();
					Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClick();
					Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseAllWindows();
				},  () => 
					{
						Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
					}
				);
				return;
			}

			// When it is not the first entry and the mode has changed, the mode is applied and the
			// window closes immediately.
			if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER) && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode != this.m_isMod)
			{
				Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMode(this.m_isMod);
				Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
				return;
			}

			// On the very first entry the mode is set, the avatar is reset to 0 and offered for
			// choice, the intro scene starts, and after a 5 second black screen the intro dialog
			// is shown.
			if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER))
			{
				Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMode(this.m_isMod);
				Singleton<ApplicationContainer>.Instance.EventHolder.OnSetAvatarIndex(0);
				Singleton<ApplicationContainer>.Instance.EventHolder.OnShowChoiceAvatarWindow();
				Singleton<ApplicationContainer>.Instance.ApplicationController.IsPlaying = true;
				Singleton<ApplicationContainer>.Instance.EventHolder.OnFirstPlay();
				Singleton<ApplicationContainer>.Instance.EventHolder.OnShowIngamePanel();
				Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveElementsForStarBuilding();
				Singleton<ApplicationContainer>.Instance.EventHolder.OnStarBuildingOpen();
				Singleton<ApplicationContainer>.Instance.UIController.ShowBlackScreen("first_enter",
					delegate () {
						Singleton<ApplicationContainer>.Instance.EventHolder.ShowDialog("001_intro");
					},
					5f);
			}
			// Every other path returns earlier, so this line is reached only after the first-entry
			// branch has run.
			Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
		}

		public void OnCloseButtonClick()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
		}

		public void TimedChecked()
		{
			// Timed takes priority over hard, and neither being on gives 0. For example, Timed off
			// and hard on gives 2, and Timed on gives 1 whatever hard is.
			this.m_isMod = (byte)(this.m_Timed.isOn ? 1 : this.m_hard.isOn ? 2 : 0);
		}
	}
}
