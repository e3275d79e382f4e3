/*
 * Non-modal journal window with a papers tab and a manuscripts tab. Initialize collects every
 * storyline variable key containing "document_" into m_documents and shows these six per page as
 * slot buttons. Slot sprites are looked up in m_documentSprite by key, and the window opens on the
 * papers tab. Clicking a slot shows the document's large sprite and a localized description, plus
 * extra localized text blocks for three specific documents. The manuscript tab reveals up to three
 * slots based on quest statuses. The close-event subscription made in Initialize is removed in
 * Close, so the two must stay paired.
 */
namespace Assets.Scripts.UI.Window.DocumentsWindow
{
    using global::System;
    using global::System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using I2.Loc;

    using Assets.Scripts.System.Tools;
    using Assets.Scripts.System.Application;

    class DocumentsWindow : ObjectWindow
    {
        // Страница со статьями про результаты расследований

        [Header("Papers")]
        private const int SLOT_COUNT = 6;
        [SerializeField]
        private Button m_papersButton;
        [SerializeField]
        private GameObject m_papersTab;
        /// <summary>
        /// Must hold at least SLOT_COUNT buttons, because ShowPage indexes slots 0 to SLOT_COUNT -
        /// 1 and hides any slots past the last document.
        /// </summary>
        [SerializeField]
        private List<Button> m_documentsInventorySlot;
        [SerializeField]
        private Image m_paperImage;
        [SerializeField]
        private TextMeshProUGUI m_letterText;
        [SerializeField]
        private TextMeshProUGUI m_emetBEOHeaderText;
        [SerializeField]
        private TextMeshProUGUI m_emetBEOText;
        [SerializeField]
        private TextMeshProUGUI m_paperText;
        [SerializeField]
        private Button m_scrollLeft;
        [SerializeField]
        private Button m_scrollRight;
        [SerializeField]
        private SpriteContainer m_documentSprite;
        /// <summary>
        /// Zero-based page index. The scroll handlers change it and rely on ShowPage disabling the
        /// buttons at either end.
        /// </summary>
        private int m_page;
        /// <summary>
        /// Storyline variable keys containing "document_", in dictionary enumeration order. Each
        /// key also serves as the sprite key and as part of the description's localization key.
        /// </summary>
        private List<string> m_documents;

        // Страница с манускриптами

        [Header("Manuscrypt")]
        [SerializeField]
        private Button m_manuscryptButton;
        [SerializeField]
        private GameObject m_manuscryptTab;
        /// <summary>
        /// Indexes 0–2 match manuscripts 1–3. Each text's parent is the slot, shown once the puzzle
        /// is done; the text itself is shown only after decryption.
        /// </summary>
        [SerializeField]
        private List<TextMeshProUGUI> m_manuscryptSlotText;


        #region LifeCycle
        public override bool IsModal
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The sprite container is initialized and m_documents filled before ShowPage runs, because
        /// ShowPage reads sprites by key and computes the last page from the list count.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.InitEvents();

            this.m_documentSprite.Initialize();
            this.m_documents = new List<string>();

            this.m_paperImage.gameObject.SetActive(false);
            this.m_letterText.gameObject.SetActive(false);
            this.m_emetBEOHeaderText.gameObject.SetActive(false);
            this.m_emetBEOText.gameObject.SetActive(false);
            this.m_paperText.text = string.Empty;

            foreach (string key in Singleton<ApplicationContainer>.Instance.StorylineController.Variables.Keys)
            {
                // This is a substring match, so a key containing "document_" anywhere counts, not
                // only as a prefix.
                if (key.Contains("document_"))
                {
                    this.m_documents.Add(key);
                }
            }

            this.ShowPage();
            this.InitManuscrypts();
            this.OnPapersButtonClick();
        }

        private void InitEvents()
        {
            // Paired with UnInitEvents in Close; without that removal, the handler would stay
            // attached to the shared EventHolder after this window closes.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseDocumentsWindowEvent += this.OnClose;
        }

        private void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseDocumentsWindowEvent -= this.OnClose;
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Close()
        {
            base.Close();
            this.UnInitEvents();
        }
        #endregion

        /// <summary>
        /// Handler for the close event: it asks EventHolder to close this window and also closes
        /// the in-game panel's bottom tabs.
        /// </summary>
        public void OnClose()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnIngamePanelCloseBottomTabs();
        }

        #region DocumentsPage

        /// <summary>
        /// Relies on ShowPage having disabled this button on page 0, which keeps m_page from going
        /// below zero.
        /// </summary>
        public void ScrollLeftButtonClick()
        {
            this.m_page -= 1;
            this.ShowPage();
        }

        public void ScrollRightButtonClick()
        {
            this.m_page += 1;
            this.ShowPage();
        }

        public void OnItemClick(int index)
        {
            // The list index is page * SLOT_COUNT + slot; for example, page 1, slot 2 gives 6 + 2
            // = 8.
            string key = this.m_documents[this.m_page * SLOT_COUNT + index];
            this.m_paperImage.gameObject.SetActive(true);
            this.m_paperImage.sprite = this.m_documentSprite[this.m_documents[this.m_page * SLOT_COUNT + index]];

            // Only these three keys get extra text. Each case sets all three text objects, so text
            // from a previously viewed document does not stay visible.
            switch (this.m_documents[this.m_page * SLOT_COUNT + index])
            {
                case "document_secretLetter":
                    this.m_letterText.gameObject.SetActive(true);
                    this.m_letterText.text = LocalizationManager.GetTranslation("Dialog/First_Riddle_Of_Emet");
                    this.m_emetBEOHeaderText.gameObject.SetActive(false);
                    this.m_emetBEOText.gameObject.SetActive(false);
                    break;
                case "document_Emet_BEO":
                    this.m_letterText.gameObject.SetActive(false);
                    this.m_emetBEOHeaderText.gameObject.SetActive(true);
                    this.m_emetBEOText.gameObject.SetActive(true);
                    this.m_emetBEOHeaderText.text = LocalizationManager.GetTranslation("Dialog/dead_Emet");
                    // The body text key is read from the game-state string "Emet_BEO" and prefixed
                    // with "Dialog/".
                    this.m_emetBEOText.text = LocalizationManager.GetTranslation("Dialog/" + Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue("Emet_BEO"));
                    break;
                case "document_Thief_BEO":
                    this.m_letterText.gameObject.SetActive(false);
                    this.m_emetBEOHeaderText.gameObject.SetActive(true);
                    this.m_emetBEOText.gameObject.SetActive(true);
                    this.m_emetBEOHeaderText.text = LocalizationManager.GetTranslation("Dialog/dead_Thief");
                    this.m_emetBEOText.text = LocalizationManager.GetTranslation("Dialog/Thief_Body_ExpertOpinion");
                    break;
                default:
                    this.m_letterText.gameObject.SetActive(false);
                    this.m_emetBEOHeaderText.gameObject.SetActive(false);
                    this.m_emetBEOText.gameObject.SetActive(false);
                    break;
            }
            
            // The description key is built from the document key; for example,
            // "document_Thief_BEO" becomes "Tools/document_Thief_BEO_descryption".
            this.m_paperText.text = LocalizationManager.GetTranslation("Tools/" + key + "_descryption");
        }

        public void OnPapersButtonClick()
        {
            this.m_papersButton.interactable = false;
            this.m_manuscryptButton.interactable = true;
            this.m_papersTab.gameObject.SetActive(true);
            this.m_manuscryptTab.gameObject.SetActive(false);
        }

        public void OnManuscryptButtonClick()
        {
            this.m_papersButton.interactable = true;
            this.m_manuscryptButton.interactable = false;
            this.m_papersTab.gameObject.SetActive(false);
            this.m_manuscryptTab.gameObject.SetActive(true);
        }

        private void ShowPage()
        {
            if (this.m_page == 0)
            {
                this.m_scrollLeft.interactable = false;
            }
            else
            {
                this.m_scrollLeft.interactable = true;
            }

            // The last page index is (Count - 1) / SLOT_COUNT. With 7 documents, 6 / 6 = 1, giving
            // pages 0 and 1; with 6 documents, 5 / 6 = 0. With none, -1 / 6 is 0 under C# integer
            // division, so page 0 is also the last page.
            if (this.m_page == (this.m_documents.Count - 1) / SLOT_COUNT)
            {
                this.m_scrollRight.interactable = false;
            }
            else
            {
                this.m_scrollRight.interactable = true;
            }

            // The first loop fills slots while documents remain, and i carries over so the second
            // loop hides the rest. For example, 8 documents on page 1 fill slots 0–1 and hide
            // slots 2–5.
            int i = 0;
            for (; i < SLOT_COUNT && this.m_page * SLOT_COUNT + i < this.m_documents.Count; ++i)
            {
                this.m_documentsInventorySlot[i].gameObject.SetActive(true);
                this.m_documentsInventorySlot[i].image.sprite = this.m_documentSprite[this.m_documents[this.m_page * SLOT_COUNT + i]];
            }

            for (; i < SLOT_COUNT; ++i)
            {
                this.m_documentsInventorySlot[i].gameObject.SetActive(false);
            }
        }
        #endregion

        #region ManuscryptPage
        private void InitManuscrypts()
        {
            bool isManuscrypt = false;
            // A manuscript slot appears once its puzzle quest is completed, and its text appears
            // only if the matching decryption quest is also completed. The tab button is shown
            // only when at least one puzzle is done.
            if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Puzzle_Manuscript_1") == QuestStatus.Completed)
            {
                isManuscrypt = true;
                this.m_manuscryptSlotText[0].transform.parent.gameObject.SetActive(true);
                if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Decryption_Manuscript_1") == QuestStatus.Completed)
                {
                    this.m_manuscryptSlotText[0].gameObject.SetActive(true);
                }

            }

            if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Puzzle_Manuscript_2") == QuestStatus.Completed)
            {
                isManuscrypt = true;
                this.m_manuscryptSlotText[1].transform.parent.gameObject.SetActive(true);
                if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Decryption_Manuscript_2") == QuestStatus.Completed)
                {
                    this.m_manuscryptSlotText[1].gameObject.SetActive(true);
                }

            }

            if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Puzzle_Manuscript_3") == QuestStatus.Completed)
            {
                isManuscrypt = true;
                this.m_manuscryptSlotText[2].transform.parent.gameObject.SetActive(true);
                if (Singleton<ApplicationContainer>.Instance.StorylineController.GetQuestStatus("Decryption_Manuscript_3") == QuestStatus.Completed)
                {
                    this.m_manuscryptSlotText[2].gameObject.SetActive(true);
                }

            }

            this.m_manuscryptButton.gameObject.SetActive(isManuscrypt);
        }
        #endregion
    }
}
