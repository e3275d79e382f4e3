/*
 * Keeps the map hub's chapter pins in step with saved game state. On Start it subscribes to the
 * shared event holder, builds a pin-id to block-id lookup and then runs a visibility pass.
 * Chapter, profile, star-building and pin-switch events rerun that same pass, and each pin it
 * touches refreshes its own look. Tutorial steps 149 and 160 move the camera to a chapter pin
 * before raising the tutorial popup. OnDestroy removes every handler that InitEvents adds, so the
 * two lists must be edited together.
 */
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MapHub
{
	public  class MapHubController : MonoBehaviour
	{
		/// <summary>
		/// Chapter pins in list order. FocusOnNewPin picks the first unchecked one, and the
		/// tutorial steps use the first two entries.
		/// </summary>
		[SerializeField] private List<MapHubItem> m_chapters;
		/// <summary>
		/// Filled by Initialize from the pin list and read by GetBlockId whenever another object
		/// raises the block-id request event.
		/// </summary>
		private Dictionary<string, string> pinIdToBlockId = new Dictionary<string, string>();

		#region LOCAL_FUNCTY

		private void Start()
		{
			Initialize();
			SwitchChapterPins();
		}

        /// <summary>
        /// Dictionary.Add throws on a repeated MapPinId, so each listed pin needs its own id.
        /// </summary>
        public void Initialize()
		{
			InitEvents();

			foreach (var item in m_chapters) {
				pinIdToBlockId.Add (		item.MapPinId, item.LevelBlockId);
			}
		}

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnChapterChangedEvent += SwitchChapterPins;
            ApplicationContainer.Instance.EventHolder.OnProfileChangedEvents += SwitchChapterPins;
            ApplicationContainer.Instance.EventHolder.OnSwitchMapPinsEvents += SwitchChapterPins;
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpenEvent += SwitchChapterPins;

            ApplicationContainer.Instance.EventHolder.OnShowMapHubTutorialEvent += ShowTutorial;
            ApplicationContainer.Instance.EventHolder.OnDeactivateMapPinsEvent += DeactivateAllPins;
            ApplicationContainer.Instance.EventHolder.OnShowNewMapPinVisibleEvent += FocusOnNewPin;
            ApplicationContainer.Instance.EventHolder.OnGetLevelBlockIdEvent += GetBlockId;
        }

		private void UnInitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnChapterChangedEvent -= SwitchChapterPins;
			ApplicationContainer.Instance.EventHolder.OnProfileChangedEvents -= SwitchChapterPins;
			ApplicationContainer.Instance.EventHolder.OnSwitchMapPinsEvents -= SwitchChapterPins;
			ApplicationContainer.Instance.EventHolder.OnStarBuildingOpenEvent -= SwitchChapterPins;
			
			ApplicationContainer.Instance.EventHolder.OnShowMapHubTutorialEvent -= ShowTutorial;
			ApplicationContainer.Instance.EventHolder.OnDeactivateMapPinsEvent -= DeactivateAllPins;
			ApplicationContainer.Instance.EventHolder.OnShowNewMapPinVisibleEvent -= FocusOnNewPin;
			ApplicationContainer.Instance.EventHolder.OnGetLevelBlockIdEvent -= GetBlockId;
		}

        private void OnDestroy()
        {
            UnInitEvents();
        }

		#endregion
	

		#region CHAPTER

		/// <summary>
		/// Uses the indexer rather than TryGetValue, so a pin id that is not in the list throws
		/// KeyNotFoundException.
		/// </summary>
		private string GetBlockId(string pinId) {
			return pinIdToBlockId [pinId];
		}

		/// <summary>
		/// There are three outcomes. Without the step key at offset 148, every pin is hidden. With
		/// it, pins are re-evaluated only when the offset 14 key is absent or the offset 206 key is
		/// present. Otherwise the pins keep their current state.
		/// </summary>
		private void SwitchChapterPins()
        {
	        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 148))
	        {
		        DeactivateAllPins();
		        return;
	        }
	        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER +14)
		        ||ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER +206))
	        {
				foreach (var item in m_chapters)
					{
						// Any nonzero visibility value shows the pin. Initialize still runs for
						// hidden pins, so their state fields are refreshed too.
						int chapter = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_VISIBLE, item.MapPinId));

						// When a pin goes from hidden to shown, SetActive triggers OnEnable's star
						// refresh before Initialize runs, so Initialize can still hide a locked
						// pin's counter afterwards.
						item.gameObject.SetActive(chapter != 0);
						item.Initialize();
					}

	        }
        }
		#endregion


		/// <summary>
		/// Only steps 149 and 160 are handled, and any other step does nothing. Both branches index
		/// m_chapters directly, so step 149 needs at least one entry and step 160 needs two.
		/// </summary>
		public void ShowTutorial(int step)
		{
			if (step == 149)
			{
				TutorialData tutorialData = new TutorialData
				{
					NeedOkBtn = false,
					Z = 50f,
					Step = step,
					IsHidPanel = true,
					Layer = "Map",
					Texts = new List<string>
					{
						LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
					}
				};
				ApplicationContainer.Instance.EventHolder.CameraMoveTo(m_chapters[0].FocusPoint, 1);
				ApplicationContainer.Instance.EventHolder.MapPinsSetActive(true);
				ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
			}
			else if (step == 160)
			{
				
				Debug.Log("Show step 160");
				
				TutorialData tutorialData = new TutorialData
				{
					NeedOkBtn = false,
					Z = 50f,
					Step = step,
					IsHidPanel = true,
					Layer = "Map",
					Texts = new List<string>
					{
						LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
					}
				};
				// Hiding every pin and then enabling only the second one leaves that pin as the
				// single visible one while the tutorial points at it.
				DeactivateAllPins();
				ApplicationContainer.Instance.EventHolder.CameraMoveTo(m_chapters[1].FocusPoint, 1);
				m_chapters[1].gameObject.SetActive(true);
				// The key is written before the popup is raised, so it is stored whether or not
				// the popup is completed.
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER +160,1);
				
				ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
			}
		}

		private void DeactivateAllPins()
		{
			foreach (var item in m_chapters)
			{
				item.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Moves the camera to the first pin in list order whose checked flag is 0, whether or not
		/// that pin is visible or unlocked. If every pin is checked, the camera stays put.
		/// </summary>
		private void FocusOnNewPin()
		{
			foreach (var item in m_chapters)
			{
				if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_CHECKED, item.MapPinId)) == 0)
				{
					ApplicationContainer.Instance.EventHolder.CameraMoveTo(item.FocusPoint, 1);
					break;
				}
			}
		}
	}
}
