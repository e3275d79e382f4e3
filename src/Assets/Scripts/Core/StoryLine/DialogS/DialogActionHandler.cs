/*
 * Turns public methods that each take one plain argument into storyline steps. Variable, dialog,
 * quest and window steps are wrapped in a StoryAction and go through
 * StorylineController.ExecuteAction. Scene-level steps such as background, speaker, zoom, letter
 * and black screen go through ExecuteDialogAction with a DialogActionType. Sound steps call the
 * AudioController directly. All state lives in ApplicationContainer singletons, so the handler
 * keeps none of its own and its methods carry no call order between them.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.StoryLine.DialogS
{
    // Реализация действий в диалоге триггеруемых аниматором.
    class DialogActionHandler : MonoBehaviour
    {
        /// <summary>
        /// Saves the index in game state under a key built from the last dialog ID; for example,
        /// dialog "intro" stores under "intro_start_node_overrided". A later call for the same
        /// dialog overwrites the value.
        /// </summary>
        public void StartNodeOverride(int index)
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.StorylineController.LastDialogID + "_start_node_overrided", index);
        }

        /// <summary>
        /// The argument is a name,value pair split on commas: "gold,5" gives name "gold" and value
        /// "5". Parts after the second are ignored, and a string without a comma throws
        /// IndexOutOfRangeException at index 1. Both values are passed on as strings.
        /// </summary>
        public void SetVariable(string cortege)
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.SetVariable, cortege.Split(',')[0], cortege.Split(',')[1]);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        /// <summary>
        /// Uses the same name,value format as SetVariable; only the action type differs.
        /// </summary>
        public void IncreaseVariable(string cortege)
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.IncreaseVariable, cortege.Split(',')[0], cortege.Split(',')[1]);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        /// <summary>
        /// Uses the same name,value format as SetVariable, with the decrease action type.
        /// </summary>
        public void DecreaseVariable(string cortege)
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.DecreaseVariable, cortege.Split(',')[0], cortege.Split(',')[1]);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        public void ShowToolPrevievWindow(string ItemId)
        {
            // Actions with a single argument pass string.Empty as the second one.
            var action = new Core.Storyline.StoryAction(StoryActionType.ShowToolPrevievWindow, ItemId, string.Empty);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        /// <summary>
        /// The controller is told first and the zoom event is raised after it, with null as its
        /// second argument.
        /// </summary>
        public void ShowDialogZoom(string ItemId)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.ShowZoom, ItemId);
            ApplicationContainer.Instance.EventHolder.ShowDialogZoom(ItemId, null);
        }

        /// <summary>
        /// Mirrors ShowDialogZoom: the controller drops its zoom state before the close event is
        /// raised.
        /// </summary>
        public void CloseDialogZoom()
        {
            ApplicationContainer.Instance.StorylineController.DisableZoom();
            ApplicationContainer.Instance.EventHolder.CloseDialogZoom();
        }

        public void ShowDialog(string dialogId)
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.ShowDialog, dialogId, string.Empty);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        public void CompleteHiddenQuest(string questId)
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.CompleteQuest, questId, string.Empty);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        /// <summary>
        /// Passes the choice index straight to the controller with no range check here.
        /// </summary>
        public void MakeAChoice(int varIndex)
        {
            ApplicationContainer.Instance.StorylineController.SelectVariant(varIndex);
        }

        public void ShowJournalWindow()
        {
            var action = new Core.Storyline.StoryAction(StoryActionType.ShowJournalWindow, string.Empty, string.Empty);

            ApplicationContainer.Instance.StorylineController.ExecuteAction(action);
        }

        public void SetBackground(string backKey)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.SetBackground, backKey);
        }

        public void TransitionToBackground(string backKey)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.TransitToBackground, backKey);
        }

        public void SpeakerOut(string speakerId)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.SpeakerOut, speakerId);
        }

        public void SpeakerIn(string speakerId)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.SpeakerIn, speakerId);
        }

        public void SetSpeakerPositionLeft(string speakerId)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.SetPositionLeft, speakerId);
        }

        public void ShowLetter(string itemKey)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.ShowLetter, itemKey);
        }

        /// <summary>
        /// Unlike SetVariable, the argument is not split here; ExecuteDialogAction receives the
        /// whole string.
        /// </summary>
        public void ShowBlackScreen(string cortege)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.ShowBlackScreen, cortege);
        }

        public void ShowNewTask(string questId)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.ShowNewTask, questId);
        }

        public void ShowExpertOpinionWindow(string cortege)
        {
            ApplicationContainer.Instance.StorylineController.ExecuteDialogAction(DialogActionType.ShowExpertOpinionWindow, cortege);
        }

        /// <summary>
        /// The audio methods go to the AudioController directly and never pass through the
        /// storyline controller.
        /// </summary>
        public void PlayDialogSound(string trackName)
        {
            ApplicationContainer.Instance.AudioController.PlaySound(trackName);
        }

        public void PlayDialogAmbient(string trackName)
        {
            ApplicationContainer.Instance.AudioController.PlayAmbient(trackName);
        }

        public void StopDialogAmbient(string trackName)
        {
            ApplicationContainer.Instance.AudioController.StopAmbient(trackName);
        }

        public void StopDialogSound(string trackName)
        {
            ApplicationContainer.Instance.AudioController.StopSound(trackName);
        }

        public void StopDialogAllAmbients()
        {
            ApplicationContainer.Instance.AudioController.StopAllAmbients();
        }

        public void PlayDialogMusic(string trackName)
        {
            ApplicationContainer.Instance.AudioController.PlayMusic(trackName);
        }

        public void StopDialogMusic()
        {
            ApplicationContainer.Instance.AudioController.StopMusic();
        }

        /// <summary>
        /// Only raises an event carrying the flag; no audio call is made here.
        /// </summary>
        public void PlayBackAmbient(bool value)
        {
            ApplicationContainer.Instance.EventHolder.DialogBackAmbientSetActive(value);
        }

        // Если параметр требует логику - пишем его сюда.
        public void ExecuteSpecialFunction(string param)
        {
            // Matching for the named cases is exact and case-sensitive.
            switch (param)
            {
                case "enableMainCamVibration":
                    // Starting vibration plays the earthquake ambient, then configures the shaker
                    // before switching it on.
                    ApplicationContainer.Instance.AudioController.PlayAmbient("earthquake");
                    ApplicationContainer.Instance.EventHolder.InintialzeCameraShaker(true, 0.025f, 0.03f);
                    ApplicationContainer.Instance.EventHolder.SetActiveCameraVibration(true);
                    break;
                case "disableMainCamVibration":
                    // Switches vibration off only; the shaker settings and the earthquake ambient
                    // are left as they are.
                    ApplicationContainer.Instance.EventHolder.SetActiveCameraVibration(false);
                    break;
                default:
                    // Any other argument containing "Final" anywhere, for example "Final_2", is
                    // passed whole to the history screen; every other argument does nothing.
                    if (param.Contains("Final"))
                    {
                        ApplicationContainer.Instance.EventHolder.OnShowHistoryScren(param);
                    }
                    break;
            }
        }
    }
}
