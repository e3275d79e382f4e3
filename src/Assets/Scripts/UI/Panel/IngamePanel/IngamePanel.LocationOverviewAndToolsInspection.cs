/*
 * Runs the in-game panel's UI for a location overview minigame, a tools inspection minigame and a
 * fingerprinting powder button. In the location overview, InitialazeLocationOverview binds each
 * tool to a word label by giving the label the tool's name. CollectToolAction then moves a tool
 * into its label, crosses the label out, may add a comment, and calls CheckForAllCollected, which
 * shows the finish button once GameState holds every tool name. In the tools inspection,
 * OnLoadToolsInspection places the camera and the comment holder, OnChangeCursorTI toggles goggles
 * mode and advances a tutorial chain, and SetProgressLineTI fills the progress bar and blinks the
 * loupe button. Both modes share m_openPosCommentHolder and the m_startMove guard in
 * SlideMoveCommentPanel, so only one comment-panel slide runs at a time, and the open position is
 * whatever the last loader computed.
 */
namespace Assets.Scripts.UI.Panel.IngamePanel
{
	public partial class IngamePanel : ObjectPanel
	{
		private void SetBotAvatar(int index)
		{
			// Any out-of-range index falls back to the first avatar, so this relies on BotAvatars
			// holding at least one sprite.
			if (index < 0 || index >= Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.UIController.BotAvatars.Count)
			{
				index = 0;
			}
			this.m_botPortrait.sprite = Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.UIController.BotAvatars[index];
		}

		private void OnEraseSetInteractable(bool value)
		{
			this.m_buttonErase.interactable = value;
		}

		private void SetBackground(UnityEngine.Sprite sprite)
		{
			this.m_frameBg.sprite = sprite;
		}

		/// <summary>
		/// Ease-in-out curve from 0 to 1. For example, time 0 gives (cos(-π)+1)/2 = 0, time =
		/// duration/2 gives (cos(-π/2)+1)/2 = 0.5, and time = duration gives 1.
		/// </summary>
		private float Sinus(float time, float duration)
		{
			return (UnityEngine.Mathf.Cos(time / duration * 3.14159274f - 3.14159274f) + 1f) / 2f;
		}

		private void SetActiveElementsForCameraMove(bool active)
		{
			this.m_mainHubPanel.gameObject.SetActive(active);
			this.m_starBuildingPanel.gameObject.SetActive(active);
		}

		private void ToggleMatchControls(bool isEnabled)
		{
			this.m_buttonReload.interactable = isEnabled;
		}

		public void OnLoadLevelPreviewLocation(string id)
		{
			// Puts the comments panel at its closed spot and clears the slide guard, so the first
			// slide after loading is not blocked by a slide left running earlier.
			this.m_commentsPanelObject.transform.localPosition = this.m_closePosLOCommentHolder;
			this.m_startMove = false;
			this.ActiveElementsForLocationOverview();
		}

		public void OnCloseLevelPreviewLocation()
		{
			// Unlike OnCompleteLevelPreviewLocation, this leaves the minigame uncompleted; it only
			// returns to the hub and closes the overview.
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.ShowMainHub();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseLocationOverview();
		}

		private void CloseUILevelPreviewLocation()
		{
			if (this.m_wordsList == null)
			{
				return;
			}
			foreach (TMPro.TextMeshProUGUI word in this.m_wordsList)
			{
				if (word == null)
				{
					return;
				}
				word.gameObject.SetActive(false);
				// Removes the cross-line and particle objects that CollectToolAction instantiated
				// under the word. Destroy takes effect at the end of the frame, so childCount does
				// not shrink while j walks the children.
				if (word.transform.childCount > 0)
				{
					for (int j = 0; j < word.transform.childCount; j++)
					{
						if (word.transform.GetChild(j).gameObject == null)
						{
							return;
						}
						UnityEngine.Object.Destroy(word.transform.GetChild(j).gameObject);
					}
				}
			}
			if (this.m_commentsList == null)
			{
				return;
			}
			foreach (TMPro.TextMeshProUGUI comment in this.m_commentsList)
			{
				if (comment == null)
				{
					return;
				}
				comment.gameObject.SetActive(false);
			}
			this.m_leftScroll.gameObject.SetActive(false);
			this.m_rightScroll.gameObject.SetActive(false);
			// Clearing m_haveComment keeps the next InitialazeLocationOverview from opening the
			// comments panel because of comments found in this session.
			this.m_haveComment = false;
			this.SetActiveAllToolCollectedButton(false);
		}

		public void OnCompleteLevelPreviewLocation()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.ShowMainHub();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseLocationOverview();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
		}

		public void OnLOCommentsButtonClick()
		{
			// Toggles the overview comments panel. The open flag records the wanted state, and
			// SlideMoveCommentPanel animates from wherever the panel currently sits.
			if (!this.m_loCommentsPanelOpen)
			{
				this.m_loCommentsPanelOpen = true;
				this.SlideMoveCommentPanel(this.m_openPosCommentHolder, this.m_commentsPanelObject.transform);
			}
			else
			{
				this.m_loCommentsPanelOpen = false;
				this.SlideMoveCommentPanel(this.m_closePosLOCommentHolder, this.m_commentsPanelObject.transform);
			}
		}

		public void OnHintLocationOverview()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.LocationOverviewController.OnHint();
		}

		private void SlideMoveCommentPanel(UnityEngine.Vector3 endPos, UnityEngine.Transform commentPanel)
		{
			// While a slide is running, further requests are ignored. The completion callback
			// clears the flag after the 1-second move so the next slide can start.
			if (!this.m_startMove)
			{
				this.m_startMove = true;
				base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(commentPanel, commentPanel.localPosition, endPos, 1f, delegate()
				{
					this.m_startMove = false;
				}));
			}
		}

		private void InitialazeLocationOverview(global::System.Collections.Generic.List<Assets.Scripts.Core.Level.LocationOverview.LocationOverviewToolBase> toolsList)
		{
			if (toolsList == null)
			{
				return;
			}
			// The open spot lies 500 base units to the left of the closed spot, scaled by screen
			// height over BASE_SCREEN_HEIGHT. For example, a height ratio of 2 gives an offset of
			// -1000 on x. This value is shared with tools inspection, which overwrites it with its
			// own offset.
			this.m_openPosCommentHolder = this.m_closePosLOCommentHolder + UnityEngine.Screen.height / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT * new UnityEngine.Vector3(-500f, 0f, 0f);
			this.m_toolsListLocOver = toolsList;
			// Assumes m_wordsList has at least as many labels as toolsList has tools.
			for (int i = 0; i < toolsList.Count; i++)
			{
				this.m_wordsList[i].gameObject.SetActive(true);
				// The label takes the tool's name because CollectToolAction finds the label by
				// that name; renaming one without the other breaks the lookup.
				this.m_wordsList[i].name = toolsList[i].name;
				this.m_wordsList[i].text = I2.Loc.LocalizationManager.GetTranslation("LocationOverview/" + toolsList[i].name, true, 0, true, false, null, null);
				// The maximum font size scales 36 with screen width. For example, a screen twice
				// BASE_SCREEN_WIDTH wide allows 72.
				this.m_wordsList[i].fontSizeMax = 36f * UnityEngine.Screen.width / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_WIDTH;
				// With isInitialaze true, the cross-out runs at once without animation, so tools
				// already stored in GameState appear collected when the level loads.
				this.CollectToolAction(this.m_wordsList[i].name, toolsList[i].IsSpecialTool, true);
			}
			this.m_loCommentsPanelOpen = false;
			this.m_commentsPanelObject.transform.localPosition = this.m_closePosLOCommentHolder;
			// m_haveComment is set by the CollectToolAction calls above when a special tool's
			// comment was restored, so in that case the panel slides open.
			if (this.m_haveComment)
			{
				this.m_haveComment = false;
				this.m_loCommentsPanelOpen = true;
				this.SlideMoveCommentPanel(this.m_openPosCommentHolder, this.m_commentsPanelObject.transform);
			}
			else
			{
				this.SlideMoveCommentPanel(this.m_closePosLOCommentHolder, this.m_commentsPanelObject.transform);
			}
			// Slides the word panel 180 units up from its closed position over 1 second.
			base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(this.m_wordPanelLO.transform, this.m_closeWordPanelLO, this.m_closeWordPanelLO + new UnityEngine.Vector3(0f, 180f, 0f), 1f, null));
			this.CheckForAllCollected();
		}

		private void CollectToolAction(string toolName, bool isSpecialTool, bool isInitialaze = false)
		{
			// Both lookups match by name. The label was renamed to the tool name during
			// initialization, and Find returns null when nothing matches.
			TMPro.TextMeshProUGUI toolWordObject = this.m_wordsList.Find((TMPro.TextMeshProUGUI n) => n.name == toolName);
			Assets.Scripts.Core.Level.LocationOverview.LocationOverviewToolBase tool = this.m_toolsListLocOver.Find((Assets.Scripts.Core.Level.LocationOverview.LocationOverviewToolBase n) => n.name == toolName);
			global::System.Action onFinish = delegate()
			{
				// The cross-out and comment depend only on GameState keys, not on the call itself.
				// A tool whose name is not yet stored is animated but not crossed out.
				if (Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(toolName))
				{
					UnityEngine.UI.Image crossLine = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_crossLinePrefab, toolWordObject.transform).GetComponent<UnityEngine.UI.Image>();
					crossLine.fillAmount = 1f;
					// Scales the cross line by screen height over BASE_SCREEN_HEIGHT, as the other
					// overview elements are scaled.
					crossLine.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Screen.height / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
					if (isSpecialTool && Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(toolName + "_comment"))
					{
						// Takes the first hidden comment label, so comments fill the slots in
						// collection order.
						TMPro.TextMeshProUGUI comment = this.m_commentsList.Find((TMPro.TextMeshProUGUI x) => !x.gameObject.activeSelf);
						comment.gameObject.SetActive(true);
						comment.text = "- " + I2.Loc.LocalizationManager.GetTranslation("LocationOverview/" + toolName + "_comment", true, 0, true, false, null, null);
						// The height reserves 35 base units per 45 characters, counting the "- "
						// prefix. For example, 100 characters gives 100/45 = 2, plus one, so 3
						// lines and 105 units before screen scaling.
						comment.rectTransform.sizeDelta = new UnityEngine.Vector2(comment.rectTransform.rect.width, (float)((comment.text.Length / 45 + 1) * 35) * UnityEngine.Screen.height / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT);
						comment.fontSizeMax = 28 * UnityEngine.Screen.height / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
						this.m_haveComment = true;
						if (!isInitialaze)
						{
							// The particle is parented to the comment but starts at the word's
							// world position. It then moves to the comment's local origin over 1
							// second and destroys itself, showing the comment coming from the
							// word.
							UnityEngine.GameObject particalObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_particalsLOPrefab, comment.transform);
							particalObject.transform.position = toolWordObject.transform.position;
							base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(particalObject.transform, particalObject.transform.localPosition, UnityEngine.Vector3.zero, 1f, delegate()
							{
								UnityEngine.Object.Destroy(particalObject);
							}));
							// A newly collected special tool opens the comments panel. If a slide
							// is already running, the move is skipped while the flag still reads
							// open.
							this.m_loCommentsPanelOpen = true;
							this.SlideMoveCommentPanel(this.m_openPosCommentHolder, this.m_commentsPanelObject.transform);
						}
					}
				}
				this.CheckForAllCollected();
			};
			if (isInitialaze)
			{
				onFinish();
			}
			else
			{
				this.ScaleMoveToolToWord(tool, toolWordObject.gameObject, delegate()
				{
					onFinish();
				});
			}
		}

		/// <summary>
		/// Sorting order 110 draws the tool above the other sprites. Reparenting makes local zero
		/// the word's origin, so the scale and the move both shrink the tool into the label over 1
		/// second. Only the move reports OnFinish, because both animations run for the same time.
		/// </summary>
		private void ScaleMoveToolToWord(Assets.Scripts.Core.Level.LocationOverview.LocationOverviewToolBase toolObject, UnityEngine.GameObject toolWordObject, global::System.Action OnFinish)
		{
			toolObject.SpriteRenderer.sortingOrder = 110;
			toolObject.transform.parent = toolWordObject.transform;
			base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(toolObject.transform, toolObject.transform.localScale, UnityEngine.Vector3.zero, 1f, null));
			base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(toolObject.transform, toolObject.transform.localPosition, UnityEngine.Vector3.zero, 1f, delegate()
			{
				OnFinish();
			}));
		}

		private void ActiveElementsForLocationOverview()
		{
			this.m_locationOverviewObject.SetActive(true);
			this.m_starBuyButton.gameObject.SetActive(false);
			this.m_playButton.gameObject.SetActive(false);
			this.m_playButtonNonInteractable.gameObject.SetActive(false);
			this.m_starsCounterObject.SetActive(false);
			this.m_mainHubPanel.gameObject.SetActive(false);
			this.m_loCloseButton.gameObject.SetActive(true);
		}

		private void SetActiveAllToolCollectedButton(bool active)
		{
			this.m_allToolCollected.gameObject.SetActive(active);
			// Hiding the finish button does not bring the close button back; only showing it hides
			// the close button.
			if (active)
			{
				this.m_loCloseButton.gameObject.SetActive(!active);
			}
		}

		private void CheckForAllCollected()
		{
			// Any tool missing from GameState keeps the finish button hidden. With an empty tool
			// list the loop does nothing and the button is shown.
			foreach (Assets.Scripts.Core.Level.LocationOverview.LocationOverviewToolBase locationOverviewToolBase in this.m_toolsListLocOver)
			{
				if (!Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(locationOverviewToolBase.name))
				{
					this.SetActiveAllToolCollectedButton(false);
					return;
				}
			}
			this.SetActiveAllToolCollectedButton(true);
		}

		private void OnLoadToolsInspection(string id)
		{
			// Moves the world camera to a fixed inspection position at z -1000.
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.WorldCamera.transform.position = new UnityEngine.Vector3(0f, 0f, -1000f);
			this.ActiveElementsForToolsInspection();
			float openOffsetX = 530f;
			// Only an aspect ratio exactly equal to 1.25 uses the shorter 365 offset; any other
			// ratio uses 530.
			if (Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.AspectRatio == 1.25f)
			{
				openOffsetX = 365f;
			}
			// Here the open spot lies to the right of the closed spot, the opposite direction from
			// the location overview, scaled by screen height over BASE_SCREEN_HEIGHT.
			this.m_openPosCommentHolder = this.m_closePosTICommentHolder + UnityEngine.Screen.height / Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT * new UnityEngine.Vector3(openOffsetX, 0f, 0f);
			this.m_tiCommentsPanelOpen = false;
			this.m_tiCommentHolderPanel.transform.localPosition = this.m_closePosTICommentHolder;
		}

		private void ActiveElementsForToolsInspection()
		{
			this.m_mainHubPanel.SetActive(false);
			this.m_completeTiButton.gameObject.SetActive(false);
			this.m_rotateButton.gameObject.SetActive(false);
			this.m_loupeButton.gameObject.SetActive(true);
			this.m_toolsInspectionUIObject.SetActive(true);
			this.m_starBuyButton.gameObject.SetActive(false);
			this.m_playButton.gameObject.SetActive(false);
			this.m_playButtonNonInteractable.gameObject.SetActive(false);
			this.m_closeNoCompleteTiButton.gameObject.SetActive(true);
			this.m_starBuildingPanel.gameObject.SetActive(false);
			this.m_hintButtonObject.gameObject.SetActive(true);
			this.m_progressBarObject.gameObject.SetActive(true);
			this.m_hintButtonObject.SetActive(true);
			// Resetting the loupe flag makes the first OnChangeCursorTI call switch goggles on.
			this.m_loupeCursorActive = false;
		}

		private void ShowTIComment(string hotSpotName, bool isInitialize)
		{
			// A comment appears only after the hotspot's "_inspected" key is stored. It fills the
			// first hidden text slot, which CloseCompleteUITI frees again.
			if (Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(hotSpotName + "_inspected"))
			{
				UnityEngine.UI.Text text = this.m_commentsToolsInspection.Find((UnityEngine.UI.Text x) => !x.gameObject.activeSelf);
				text.gameObject.SetActive(true);
				text.text = I2.Loc.LocalizationManager.GetTranslation("ToolsInspection/" + hotSpotName, true, 0, true, false, null, null);
				// During initialization, restored comments fill their slots without opening the
				// panel; a live inspection opens the panel if it is closed.
				if (!isInitialize && !this.m_tiCommentsPanelOpen)
				{
					this.OnTICommentsButtonClick();
				}
			}
		}

		public void OnChangeCursorTI()
		{
			// Each call flips between goggles mode and rotate mode. Goggles mode turns rotation
			// off, hides the progress bar and hint, and shows the rotate button so the player can
			// switch back.
			this.m_loupeCursorActive = !this.m_loupeCursorActive;
			if (this.m_loupeCursorActive)
			{
				this.m_rotateButton.gameObject.SetActive(true);
				this.m_loupeButton.gameObject.SetActive(false);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateTool(false);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.SetActiveGoggles(true, false);
				this.m_progressBarObject.SetActive(false);
				this.m_hintButtonObject.SetActive(false);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.AudioController.PlaySound("Story/SoundEffect/goggles_on");
			}
			else
			{
				this.m_rotateButton.gameObject.SetActive(false);
				this.m_loupeButton.gameObject.SetActive(true);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateTool(true);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.SetActiveGoggles(false, true);
				this.m_progressBarObject.SetActive(true);
				this.m_hintButtonObject.SetActive(true);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.AudioController.PlaySound("Story/SoundEffect/goggles_off");
			}
			// Only the first missing step among 145, 188 and 190 runs on each call, so successive
			// toggles walk the tutorial forward. Once all three keys are stored, nothing more
			// happens here.
			if (!Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 145))
			{
				UnityEngine.Debug.Log("close step 145");
				// Each branch moves the loupe button back beside the rotate button before closing
				// the current tutorial step.
				this.m_loupeButton.transform.parent = this.m_rotateButton.transform.parent;
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseStep();
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 145, 1);
				int step = 147;
				UnityEngine.Debug.Log("call step " + step);
				Assets.Scripts.DataTools.TutorialData tutorialData = new Assets.Scripts.DataTools.TutorialData();
				tutorialData.NeedOkBtn = false;
				tutorialData.Step = step;
				tutorialData.IsHidPanel = true;
				tutorialData.Texts = new global::System.Collections.Generic.List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step), true, 0, true, false, null, null) };
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
				// Step 147 is marked done as soon as it is shown, and a guide arrow is attached to
				// the inspection controller at a fixed local position and rotation.
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147, 1);
				Assets.Scripts.UI.Tools.NeonTutorialArrow neonTutorialArrow = new Assets.Scripts.UI.Tools.NeonTutorialArrow();
				neonTutorialArrow.ArrowIndex = 0;
				neonTutorialArrow.ArrowLayer = "Map";
				neonTutorialArrow.ArrowParent = Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.transform;
				neonTutorialArrow.ArrowPosition = new UnityEngine.Vector3(3.4f, -0.5f, 0f);
				neonTutorialArrow.ArrowRotation = new UnityEngine.Vector3(0f, 0f, -210f);
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(neonTutorialArrow);
			}
			else if (!Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 188))
			{
				this.m_loupeButton.transform.parent = this.m_rotateButton.transform.parent;
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseStep();
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 188, 1);
				int step = 188;
				UnityEngine.Debug.Log("call step " + step);
				Assets.Scripts.DataTools.TutorialData tutorialData = new Assets.Scripts.DataTools.TutorialData();
				tutorialData.NeedOkBtn = false;
				tutorialData.Step = step;
				tutorialData.IsHidPanel = true;
				tutorialData.Texts = new global::System.Collections.Generic.List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step), true, 0, true, false, null, null) };
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
			}
			else if (!Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 190))
			{
				this.m_loupeButton.transform.parent = this.m_rotateButton.transform.parent;
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseStep();
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 190, 1);
				int step = 190;
				UnityEngine.Debug.Log("call step " + step);
				Assets.Scripts.DataTools.TutorialData tutorialData = new Assets.Scripts.DataTools.TutorialData();
				tutorialData.NeedOkBtn = false;
				tutorialData.Step = step;
				tutorialData.IsHidPanel = true;
				tutorialData.Texts = new global::System.Collections.Generic.List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step), true, 0, true, false, null, null) };
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
			}
		}

		public void OnTICommentsButtonClick()
		{
			if (!this.m_tiCommentsPanelOpen)
			{
				this.m_tiCommentsPanelOpen = true;
				this.SlideMoveCommentPanel(this.m_openPosCommentHolder, this.m_tiCommentHolderPanel.transform);
			}
			else
			{
				this.m_tiCommentsPanelOpen = false;
				this.SlideMoveCommentPanel(this.m_closePosTICommentHolder, this.m_tiCommentHolderPanel.transform);
			}
		}

		/// <summary>
		/// Closes the inspection comments panel only when it is open, by reusing the toggle.
		/// </summary>
		private void OnTiComentsPanelClouse()
		{
			if (this.m_tiCommentsPanelOpen)
			{
				this.OnTICommentsButtonClick();
			}
		}

		public void OnTILoupeClick()
		{
			this.m_tiLoupeImage.gameObject.SetActive(!this.m_tiLoupeImage.gameObject.activeSelf);
		}

		public void OnSkipTITool()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.SkipTool();
		}

		/// <summary>
		/// Without goggles, the fill is 1.1 minus the value. For example, 0.2 gives 0.9, which
		/// passes 0.8 and starts a blink, while 0.5 gives 0.6. With goggles on, the bar is empty.
		/// </summary>
		private void SetProgressLineTI(float value)
		{
			if (!this.m_loupeCursorActive)
			{
				this.m_progressLineImage.fillAmount = 1.1f - value;
			}
			else
			{
				this.m_progressLineImage.fillAmount = 0f;
			}
			// A new blink starts only when none is running, because m_blinkAnimation stays set
			// until the blink's second half finishes.
			if (this.m_progressLineImage.fillAmount > 0.8f && this.m_blinkAnimation == null)
			{
				this.ImageBlink();
			}
		}

		public void ImageBlink()
		{
			// One blink fades white to grey over 0.5 s, then grey back to white over 0.5 s. Only
			// the first enumerator is stored; the second one's callback clears the field.
			this.m_blinkAnimation = Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.ColorInterpolate(this.m_loupeButton.image, UnityEngine.Color.white, UnityEngine.Color.grey, 0.5f, delegate()
			{
				base.StartCoroutine(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.Utility.TransformAnimation.ColorInterpolate(this.m_loupeButton.image, UnityEngine.Color.grey, UnityEngine.Color.white, 0.5f, delegate()
				{
					this.m_blinkAnimation = null;
				}));
			});
			base.StartCoroutine(this.m_blinkAnimation);
		}

		private void AllToolInspected()
		{
			// If goggles are on, the normal toggle switches them off first. That call also runs
			// its tutorial checks.
			if (Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.GogglesOn.gameObject.activeSelf)
			{
				this.OnChangeCursorTI();
			}
			this.m_loupeButton.gameObject.SetActive(false);
			this.m_progressBarObject.SetActive(false);
			this.m_closeNoCompleteTiButton.gameObject.SetActive(false);
			this.m_allInspectedButton.gameObject.SetActive(true);
			// Hides the hint button's parent object, so whatever else shares that parent is hidden
			// too.
			this.m_hintButtonTI.transform.parent.gameObject.SetActive(false);
			this.m_rotateButton.gameObject.SetActive(false);
			this.m_loupeButton.gameObject.SetActive(false);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateTool(true);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.SetDefaultCursor();
		}

		private void CloseCompleteUITI()
		{
			this.m_rotateButton.gameObject.SetActive(false);
			this.m_loupeButton.gameObject.SetActive(true);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateTool(true);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.SetDefaultCursor();
			this.m_toolsInspectionUIObject.SetActive(false);
			if (Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.GogglesOn.gameObject.activeSelf)
			{
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.GogglesOn.gameObject.SetActive(false);
			}
			// Clearing and hiding every comment slot lets the next inspection's ShowTIComment fill
			// them again from the first slot.
			for (int i = 0; i < this.m_commentsToolsInspection.Count; i++)
			{
				this.m_commentsToolsInspection[i].text = string.Empty;
				this.m_commentsToolsInspection[i].gameObject.SetActive(false);
			}
		}

		public void OnCloseCompleteTI()
		{
			// Besides closing, this completes the current storyline minigame; OnCloseNotCompleteTI
			// only closes.
			this.m_completeTiButton.gameObject.SetActive(false);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseToolsInspectionPreset();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.ShowMainHub();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
		}

		public void OnCloseNotCompleteTI()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.ShowMainHub();
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseToolsInspectionPreset();
		}

		public void OnHintTI()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.ToolsInspectionController.OnHint();
		}

		public void ModeTestLoad()
		{
			// Loads the "TI_Tubus" inspection preset directly through the event holder.
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnLoadToolsInspectionPreset("TI_Tubus");
		}

		public void OnPowderButtonFP()
		{
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.AudioController.PlaySound("FP_SOUND/Powder/Take_Item");
			this.PowderFPButton.gameObject.SetActive(false);
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnActiveButtonFP("powder");
			Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.FingerprintingController.PlayPowderAnimation();
			// Tutorial step 210 is closed and its arrow destroyed only the first time powder is
			// used; storing the key keeps later presses from repeating this.
			if (!Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 210))
			{
				UnityEngine.Debug.Log("close step 210");
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnCloseStep();
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
				Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<Assets.Scripts.System.Application.ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 210, 1);
			}
		}
	}
}
