/*
 * Shows the congratulation window for collected puzzles and runs tutorial step 17 on top of it.
 * Initialize shows the step only while no TUTORIAL_STEP_NUMBER + 17 key exists in the game state,
 * creating a tutorial panel under the UI controller's windows transform. Both the panel's finish
 * callback and the OK button record that key, close the step and discard the panel. Only the OK
 * path also starts the SB tutorial.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.UI.Window.PuzzleWindow
{
	public class PuzzleWindow : ObjectWindow
	{
		[SerializeField]
		private Text m_congratulationText;

		[SerializeField]
		private GameObject m_tutorialPanel;

		private TutorialPanelUI m_panelTutorial;

		public override void Initialize()
		{
			base.Initialize();
			ShowTutorial();
		}

		public void SetData(int puzzles)
		{
			// Picks the key by count: 1 (or 0) uses "common/puzzles_one", 3 uses
			// "common/puzzles_many". The count is then formatted into the translated text.
			m_congratulationText.text = string.Format(LocalizationManager.GetTranslation((puzzles > 1) ? "common/puzzles_many" : "common/puzzles_one", true, 0, true), puzzles);
		}

		public void OnOkButtonClick()
		{
			// This branch runs only if the panel's finish callback has not already recorded step
			// 17, so OnShowSBTutorial fires only on an OK press that completes the step.
			if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
			{
				ApplicationContainer.Instance.EventHolder.OnCloseStep();
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
				ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
				ClosePanelTutorial();
			}
			ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
		}

		private void ShowTutorial()
		{
			if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
			{
				Debug.Log("show 17");
				TutorialData tutorialData = new TutorialData
				{
					objects = null,
					Indexes = null
				};
				string translation = LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{17}", true, 0, true);
				tutorialData.Texts = new List<string>
				{
					translation
				};
				tutorialData.Z = 200f;
				tutorialData.Step = 17;
				tutorialData.IsArrow = true;
				ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
				// The finish callback records the step before closing, so a later OK press skips
				// the tutorial branch.
				InitTutorialPanel(ShowTutorialWindow.Bottom, tutorialData.Texts, delegate
				{
					ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
					ApplicationContainer.Instance.EventHolder.OnCloseStep();
					ClosePanelTutorial();
				}, true);
			}
		}

		private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, global::System.Action onFinish, bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
		{
			// The panel is created lazily and reused until ClosePanelTutorial clears the
			// reference.
			if (m_panelTutorial == null)
			{
				m_panelTutorial = UnityEngine.Object.Instantiate(m_tutorialPanel, ApplicationContainer.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
			}
			int[] array = null;
			// An index of -1 means no arrow and passes a null array; any other index becomes a
			// one-element array.
			if (indexArrow != -1)
			{
				array = new int[1]
				{
					indexArrow
				};
			}
			m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, array, needOkBtn, isDialog, indexAvatar);
		}

		private void ClosePanelTutorial()
		{
			if (m_panelTutorial != null)
			{
				m_panelTutorial.ClosePanel();
				UnityEngine.Object.Destroy(m_panelTutorial);
				// Clearing the reference makes the next InitTutorialPanel instantiate a new panel
				// instead of using a destroyed one.
				m_panelTutorial = null;
			}
		}

		public override void Show()
		{
			base.Show();
			if (m_panelTutorial != null)
			{
				// Moving the panel to the end of its parent's children draws it after its
				// siblings, so it stays above the window.
				m_panelTutorial.transform.SetAsLastSibling();
			}
			// The window starts at 1% size and is handed to ScaleTo to grow to full size over 0.4.
			base.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			ScaleTo(Vector3.one, 0.4f, null);
			ApplicationContainer.Instance.AudioController.PlaySound("puzzle/puzzle_get");
		}
	}
}
