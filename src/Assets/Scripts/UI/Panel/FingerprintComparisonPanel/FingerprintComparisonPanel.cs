/*
 * Runs a fingerprint matching minigame: Initialize takes a character key, picks which person files
 * to show, and puts that character's print on the table as the one to identify. Files come out of
 * the folder one at a time (PersonFingerprintFile keeps the current one in m_onTableFile), and
 * OnEndFileDrag compares a dropped file by its distance to the inspected print and marks it right
 * or wrong. A match raises a storyline variable, animates the suspect's name and photo, then
 * closes the panel and completes the minigame. Tutorial steps 220 and 222 run once each, gated by
 * GameState keys, and move some objects under other parents so they show through the tutorial
 * overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.UI.Panel.FingerprintComparisonPanel
{
    public class FingerprintComparisonPanel : ObjectPanel
    {

        /// <summary>
        /// Every file card the panel can show; Initialize enables only those whose Character is in
        /// m_fileSet and hides the rest.
        /// </summary>
        [SerializeField] private List<PersonFingerprintFile> m_personFiles;
        [SerializeField] private Image m_suspectPhoto;
        [SerializeField] private TextMeshProUGUI m_suspectName;
        [SerializeField] private Sprite m_statusCorrect;
        [SerializeField] private Sprite m_statusWrong;

        [SerializeField] private Image m_inspectedFingerprint;
        [SerializeField] private GameObject m_inspectedFingerprintObject;
        [SerializeField] private GameObject m_fileFolder;
        [SerializeField] private Image m_photoStickerSuspect;
        [SerializeField] private Image m_folderFront;
        [SerializeField] private Button m_buttonClose;

        /// <summary>
        /// The file currently pulled out of the folder, or null.
        /// PersonFingerprintFile.MoveFromFolder sets it, and this panel clears it once a file is
        /// sent back.
        /// </summary>
        public PersonFingerprintFile m_onTableFile;
        /// <summary>
        /// Set by a file while its pull-out animation runs; PersonFingerprintFile.OnPointerDown
        /// ignores taps while it is true, so only one file animates out at a time.
        /// </summary>
        public bool FileAnimationInProgress;
        private List<CharacterId> m_fileSet;
        /// <summary>
        /// The key passed to Initialize; a dropped file matches when its Character name equals this
        /// string.
        /// </summary>
        private string m_fingerprintOwner;
        

        public List<PersonFingerprintFile> PersonFiles { get => m_personFiles; set => m_personFiles = value; }
        public GameObject InspectedFingerprintObject { get => m_inspectedFingerprintObject; set => m_inspectedFingerprintObject = value; }
        public Image PhotoStickerSuspect { get => m_photoStickerSuspect; set => m_photoStickerSuspect = value; }
        public Image FolderFront { get => m_folderFront; set => m_folderFront = value; }
        public GameObject FileFolder { get => m_fileFolder; set => m_fileFolder = value; }

        /// <summary>
        /// Must be called before any file is touched, since the files receive their parent
        /// reference from here.
        /// </summary>
        public void Initialize(string key)
        {
            base.Initialize();
            // Has to come before the loop below, because m_fileSet is only assigned by
            // ActivatePreset.
            ActivatePreset(key);

            m_fingerprintOwner = key;
            // The inspected print is the Fingerprint sprite of the first file whose Character name
            // equals the key, e.g. key "Farmer" shows the Farmer file's print.
            m_inspectedFingerprint.sprite =
                PersonFiles.Find(x => x.Character.ToString() == key).Fingerprint.sprite;

            foreach (var file in PersonFiles)
            {
                if (m_fileSet.Contains(file.Character))
                {
                    file.gameObject.SetActive(true);
                    file.Initialize(this);
                }
                else
                    file.gameObject.SetActive(false);
            }


            // Step 220 is shown only until its key is stored below, so later openings skip it;
            // while it runs the close button is disabled and nothing in this branch enables it
            // again.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 220))
            {
                m_buttonClose.interactable = false;
                //открываем новый шаг для выбора улики
                Debug.Log("Tutorial step = " + 220);
                int step = 220;
                TutorialData data = new TutorialData()
                {
                    NeedOkBtn = false,
                    Z = 50f,
                    Step = step,
                    Texts = new List<string>() { LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{step}") },
                    IsHidPanel = true
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.
                OnShowTutorial(data);

                Singleton<ApplicationContainer>.Instance.EventHolder.
                OnCreateTutorialArrow(new Vector3(-40f, - 170f, 0f), "isPlayTop", Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.TutorialPanel.transform);

                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState
                (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 220);
            }
        }

        public void OnCloseMinigame()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
        }

        public override void Close()
        {
            base.Close();
            Destroy(gameObject);
        }

        /// <summary>
        /// Called by every file at the end of a drag; the file is judged only if it was released
        /// close to the inspected print.
        /// </summary>
        internal void OnEndFileDrag(PersonFingerprintFile file)
        {

            //тутор
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 222))
            {
                //изменяем родителей нужных объектов чтобы они проходили перед туториал дарк паналью
                Debug.Log("Tutorial step = " + 222);
                // Before step 222 is recorded, file 7, the inspected print and the suspect sticker
                // are moved under the folder of the panel held by UIController, not necessarily
                // this instance. In Unity UI later siblings draw on top, so the sticker goes
                // first, behind, and the folder front and then file 7 go last.
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    PersonFiles[7].transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    InspectedFingerprintObject.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    PhotoStickerSuspect.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    PhotoStickerSuspect.transform.SetAsFirstSibling();
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    FolderFront.transform.SetAsLastSibling();

                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    PersonFiles[7].transform.SetAsLastSibling();


            }

            // Distance is measured between world positions with a 0.3 threshold; a drop farther
            // away leaves the file where it is and still on the table.
            if (Vector2.Distance(m_inspectedFingerprint.transform.position, file.transform.position) < 0.3f)
            {
                if (m_fingerprintOwner == file.Character.ToString())
                {
                    // Either way SetStatus locks the file, so it can no longer be picked or
                    // dragged, and it returns to the folder.
                    file.SetStatus(m_statusCorrect);
                    OnMatchFound(file);
                }
                else
                {
                    file.SetStatus(m_statusWrong);
                }
                file.MoveToFolder();
                // Cleared here because the file has already been sent back; leaving it set would
                // make the next pulled file send this one back again.
                m_onTableFile = null;
                //конец туториал анимации + открываем последний шаг
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                    HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 222))
                {
                    Debug.Log("Tutorial step = " + 222);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();

                    // The button stays off until the tutorial's Onfinish callback decides.
                    m_buttonClose.interactable = false;
                    //начинаем тутор
                    int step = 222;
                    TutorialData data = new TutorialData()
                    {
                        NeedOkBtn = false,
                        Z = 50f,
                        Step = step,
                        Texts = new List<string>() { LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{step}") },
                        IsHidPanel = true,
                        Onfinish = new Action(() =>
                        {
                            // After a match the panel closes by itself, so the button stays off.
                            m_buttonClose.interactable = m_fingerprintOwner != file.Character.ToString();
                        })
                    };
                    Singleton<ApplicationContainer>.Instance.EventHolder.
                    OnShowTutorial(data);
                }
            }
            else
            {
                // A drop away from the print during the tutorial moves file 7, the print and the
                // sticker back under the tutorial panel.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                    HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 222))
                {
                    //возвращаем изменённым объектам правильного родителя (иначе после 2-го тутор анимации перестаёт работать драг'н'дроп)
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].transform.parent = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.TutorialPanel.transform;
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    InspectedFingerprintObject.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.TutorialPanel.transform;
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                    PhotoStickerSuspect.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.TutorialPanel.transform;

                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].transform.SetAsLastSibling();

                }
            }
        }

        /// <summary>
        /// Runs the success sequence after a correct drop: records the result, shows who the print
        /// belongs to, and later ends the minigame.
        /// </summary>
        private void OnMatchFound(PersonFingerprintFile file)
        {
            // Raises the storyline variable named from the owner by 1, e.g. owner "Major" gives
            // characterInfo_Major_fingerprint.
            Singleton<ApplicationContainer>.Instance.StorylineController.ExecuteAction(
                   new Core.Storyline.StoryAction(StoryActionType.IncreaseVariable,
                   $"characterInfo_{m_fingerprintOwner}_fingerprint", "1"), null);
            
            // Disabled at once so the panel cannot be closed while the success sequence plays.
            m_buttonClose.interactable = false;
            // The name's parent holds the suspect card; putting it last draws it over the files
            // while it moves to the panel centre (local zero) over 0.7 s.
            m_suspectName.transform.parent.SetAsLastSibling();
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("fingerprintComparison/FingerCompare_much");
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove
                (
                m_suspectName.transform.parent,
                m_suspectName.transform.parent.localPosition,
                Vector3.zero,
                0.7f,
                () =>
                {
                    // After the move, the localized character name is typed out over 0.4 s and the
                    // file's photo is swapped in and faded to full opacity over the same time.
                    m_suspectName.
                    DOText(I2.Loc.LocalizationManager.GetTranslation($"Characters/{file.Character.ToString()}")
                    , 0.4f).SetEase(Ease.Linear);
                    m_suspectPhoto.sprite = file.Photo.sprite;
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(
                        m_suspectPhoto, 1, 0.4f));
                }
                ));

            // The 1.1 s scale plus a 2 s wait means the panel closes about 3.1 s after the match;
            // the close button was disabled at the match, so the panel cannot be closed before the
            // minigame is completed.
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale
                (
                m_suspectName.transform.parent,
                Vector3.one,
                Vector3.one * 1.6f,
                1.1f,
                () =>
                {
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(
                        2f,
                        () =>
                        {
                            // Closing the panel and completing the minigame with true happen only
                            // from this callback, after the scale and wait have finished.
                            m_buttonClose.interactable = false;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
                            Singleton<ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
                        }));
                }
                ));

        }

        /// <summary>
        /// Sends the file on the table back to the folder; does nothing when none is out.
        /// </summary>
        public void MoveFileToFolder()
        {
            if (m_onTableFile != null)
            {
                m_onTableFile.MoveToFolder();
                m_onTableFile = null;
            }
        }

        /// <summary>
        /// Chooses the five characters whose files are shown for a given key. Each preset includes
        /// the key's own character, so its file can always be dropped on the print; "Emet" and
        /// "Major" share the same list, and any other key leaves m_fileSet as it was.
        /// </summary>
        private void ActivatePreset(string key)
        {
            switch (key)
            {
                case "Emet":     
                    {
                        m_fileSet = new List<CharacterId>
                        {
                            CharacterId.Grayson,
                            CharacterId.Librarian,
                            CharacterId.Major,
                            CharacterId.Policeman,
                            CharacterId.Emet
                        };
                        break;
                    }
                case "Major":
                    {
                        m_fileSet = new List<CharacterId>
                        {
                            CharacterId.Grayson,
                            CharacterId.Librarian,
                            CharacterId.Major,
                            CharacterId.Policeman,
                            CharacterId.Emet
                        };
                        break;
                    }
                case "Farmer":
                    {
                        m_fileSet = new List<CharacterId>
                        {
                            CharacterId.Grayson,
                            CharacterId.Librarian,
                            CharacterId.Undertaker,
                            CharacterId.Farmer,
                            CharacterId.Emet
                        };
                        break;
                    }
                case "Marchant":
                    {
                        m_fileSet = new List<CharacterId>
                        {
                            CharacterId.Grayson,
                            CharacterId.Marchant,
                            CharacterId.Undertaker,
                            CharacterId.Farmer,
                            CharacterId.Emet
                        };
                        break;
                    }
            }
        }

        
    }
}
