/*
 * Shows one selectable dialog answer and decides whether the player may pick it. Initialize reads
 * the answer's conditions, a gold-star currency cost and up to two item requirements, and compares
 * them with the storyline controller's variables. It then sets the star label, noise overlays,
 * tool icons and background. What is lacking goes into fields that OnClick reads later to show a
 * matching tip. Only when nothing is lacking does OnClick forward the star cost to the callback
 * given at initialization.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel.DialogPanel;
using I2.Loc;
using TMPro;
using System;

namespace Assets.Scripts.UI.Tools
{
    public class ExaminationQuestionItem: MonoBehaviour
        {
            #region Fields
            
            [SerializeField]
            private Image                   m_back;
    
            [SerializeField]
            private Sprite                  m_whiteBack;
            [SerializeField]
            private Sprite                  m_grayBack;
            
            
            [SerializeField]
            private Image                   m_requiredTool1;
            [SerializeField]
            private Image                   m_requiredToolBack1;
            [SerializeField]
            private Image                   m_requiredTool2;
            [SerializeField]
            private Image                   m_requiredToolBack2;
                    
            [SerializeField]
            private GameObject              m_starsObj;
            [SerializeField]
            private TextMeshProUGUI         m_starCount;
            
            [SerializeField]
            private TextMeshProUGUI         m_questionText;
            
            [SerializeField]
            private Image                   m_item1Noise;
            [SerializeField]
            private Image                   m_item2Noise;
            [SerializeField]
            private Image                   m_starNoise;
            [SerializeField]
            private SpriteContainer         m_itemIcons;
    
    
            /// <summary>
            /// Cleared by Initialize whenever stars or a required item are short; it gates the
            /// callback in OnClick.
            /// </summary>
            private bool                    m_interactable          = true;
            private ISpeech                 m_data;
            private DialogPanel             m_parent;
            /// <summary>
            /// Star cost passed to the click callback; it is -1 until a star condition is parsed,
            /// and Initialize does not reset it when a later answer has no star condition.
            /// </summary>
            private int                     m_needStar              = -1;
            private bool                    m_insufficientCurrency  = false;
            /// <summary>
            /// Name of a missing item, reset to an empty string in Initialize; when both items are
            /// missing it holds the second one.
            /// </summary>
            private string                  m_misiingItem;
            /// <summary>
            /// Counts missing items among the first two; it is reset only when the answer has item
            /// conditions.
            /// </summary>
            private int                     m_missingItemCount;
    
            private Action<ExaminationQuestionItem, int> m_onClick;
            
            #endregion
    
            #region Properties

            public ISpeech Data
            {
                get
                {
                    return m_data;
                }
            }

            public Vector3 StarPosition
            {
                get
                {
                    return m_starsObj.transform.position;
                }
            }
            #endregion
            
            #region Public methods
            
            /// <summary>
            /// Инициализация
            /// </summary>
            /// <param name="data"></param>
            /// <param name="onClick"></param>
            internal void Initialize(DialogPanel parent, ISpeech data, Action<ExaminationQuestionItem, int> onClick)
            {
                m_onClick           = onClick;
                m_interactable = true;
                m_insufficientCurrency = false;
                m_misiingItem = "";
                m_parent            = parent;
                m_data              = data;

                m_questionText.text = LocalizationManager.GetTranslation("Dialog/" + data.SpeechID);

                var starCondition = data.Conditions.Find(x => x.Type == StoryConditionType.PaidByCurrency && x.Name == ApplicationContainer.Instance.GlobalConst.GOLD_STAR);
                int stars = -1;

                if (starCondition != null)
                {
                    // If the value does not parse, TryParse writes 0, so a malformed cost shows as
                    // 0 stars rather than hiding the counter.
                    int.TryParse(starCondition.Value, out stars);
                }

                if (stars > -1)
                {
                    m_needStar = stars;
                    m_starCount.text = stars.ToString();
                }
                else
                {
                    // Without a star condition the counter's parent, the whole star block, is
                    // hidden.
                    m_starsObj.transform.parent.gameObject.SetActive( false ) ;
                }

                // Compares held stars with the cost; with stars at -1 this only blocks if the
                // stored count is below -1. Example: a cost of 3 with 1 held marks the answer
                // unaffordable.
                if (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR) < stars)
                {
                    m_interactable          = false;
                    m_starNoise.gameObject.SetActive(true);
                    m_insufficientCurrency  = true;
                }
                else
                {
                    m_starNoise.gameObject.SetActive(false);
                }

                // Item requirements are VariableMore conditions whose name contains "item"; only
                // the first two are checked, and each counts as missing when its variable is 0 or
                // less.
                var items = data.Conditions.FindAll(x => x.Type == StoryConditionType.VariableMore && x.Name.Contains("item"));
                if (items.Count > 0)
                {
                    m_requiredToolBack1.gameObject.SetActive(true);
                    m_missingItemCount = 0;
                    if (ApplicationContainer.Instance.StorylineController.Variables[items[0].Name] <= 0)
                    {
                        m_interactable = false;
                        m_item1Noise.gameObject.SetActive(true);
                        m_misiingItem = items[0].Name;
                        m_missingItemCount++;
                    }
                    else
                    {
                        m_item1Noise.gameObject.SetActive(false);
                        // The icon is set only for a held item; a missing one keeps its previous
                        // sprite under the noise overlay.
                        m_requiredTool1.sprite = m_itemIcons[items[0].Name];
                    }
                    if (items.Count > 1)
                    {
                        m_requiredToolBack2.gameObject.SetActive(true);
                        if (ApplicationContainer.Instance.StorylineController.Variables[items[1].Name] <= 0)
                        {
                            m_interactable = false;
                            m_item2Noise.gameObject.SetActive(true);
                            // Overwrites the first missing name, so with both items missing the
                            // name is the second one, while the count of 2 selects the generic
                            // message.
                            m_misiingItem = items[1].Name;
                            m_missingItemCount++;
                        }
                        else
                        {
                            m_item2Noise.gameObject.SetActive(false);
                            m_requiredTool2.sprite = m_itemIcons[items[1].Name];
                        }

                    }

                    // The background is chosen only inside the item branch, so an answer without
                    // item conditions keeps its current sprite even when stars are short.
                    if (!m_interactable)
                    {
                        m_back.sprite = m_grayBack;
                    }
                    else
                    {
                        m_back.sprite = m_whiteBack;
                    }
                }
                else
                {
                    m_requiredToolBack1.gameObject.SetActive(false);
                    m_requiredToolBack2.gameObject.SetActive(false);
                }
        }

            /// <summary>
            /// Обработка нажатия
            /// </summary>
            public void OnClick()
            {
                // Tips are checked from most to least lacking, and the first match returns: stars
                // plus several items, stars plus one item, stars only, several items, one item.
                // Example: a cost of 3 stars with 1 held and one item missing gives the second
                // tip, with that item's localized name and icon.
                if (m_insufficientCurrency && m_missingItemCount > 1)
                {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/missing_few_items_stars"));
                    return;
                }
                if (m_insufficientCurrency && !string.Empty.Equals(m_misiingItem))
                {
                    // The localized base message is used as a format string, with the item's name
                    // translated under "Tools/" as its single argument.
                    ApplicationContainer.Instance.UIController.ShowTips( string.Format(LocalizationManager.GetTranslation("UIWindows/insufficient_star_item_messageBase"), LocalizationManager.GetTranslation("Tools/" + m_misiingItem)), m_itemIcons[m_misiingItem]);
                    return;
                }
                if (m_insufficientCurrency)
                {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/insufficient_star_messageBase"));
                    return;
                }
                if (m_missingItemCount > 1)
                {
                    ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/missing_few_items"));
                    return;
                }
                if (!string.Empty.Equals(m_misiingItem))
                {
                    ApplicationContainer.Instance.UIController.ShowTips( string.Format(LocalizationManager.GetTranslation("UIWindows/missing_item_messageBase"), LocalizationManager.GetTranslation("Tools/" + m_misiingItem)), m_itemIcons[m_misiingItem]);
                    return;
                }

                if (m_interactable)
                {
                    // Reached only when no tip was shown; passes this item and m_needStar to the
                    // callback from Initialize.
                    m_onClick.Invoke(this, m_needStar);
                }
            }
            #endregion
        }
}
