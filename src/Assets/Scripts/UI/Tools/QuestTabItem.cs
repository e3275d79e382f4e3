/*
 * Fills one quest row from an IQuest and decides what a click on it does. Initialize shows up to
 * four required items, each dimmed and unchecked while the storyline variables lack its name. It
 * also shows a gold star cost unless the game state marks that cost as paid, and records what is
 * missing and whether the star balance falls short. OnClick reads that recorded state, so
 * Initialize must run first. A click then either shows a tip naming what is missing or passes the
 * row and its star cost to the callback given to Initialize.
 */
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
  internal class QuestTabItem : MonoBehaviour
  {
    public Vector3 StarEndPos
    {
      get
      {
        return this.m_starEndTransform.position;
      }
    }

    public string QuestID
    {
      get
      {
        return this.m_quest.QuestID;
      }
    }

    public Button PurchaseButton
    {
      get
      {
        return this.m_purchaseButton;
      }
      set
      {
        this.m_purchaseButton = value;
      }
    }

    /// <summary>
    /// Every per-quest field is reset here. All four item slots are hidden first, so slots beyond
    /// the quest's item count stay hidden when the row is filled again.
    /// </summary>
    public void Initialize(IQuest quest, Action<QuestTabItem, int> onClick)
    {
      this.m_quest = quest;
      this.m_onClick = onClick;
      this.m_taskIcons.Initialize();
      this.m_itemIcons.Initialize();
      this.m_insufficientCurrency = false;
      this.m_misiingItem = string.Empty;
      // -1 means no star cost was found; it is replaced only when a matching currency condition
      // exists.
      this.m_starCount = -1;
      this.m_itemImage[0].transform.parent.gameObject.SetActive(false);
      this.m_itemImage[1].transform.parent.gameObject.SetActive(false);
      this.m_itemImage[2].transform.parent.gameObject.SetActive(false);
      this.m_itemImage[3].transform.parent.gameObject.SetActive(false);
      // Item requirements are the VariableMore conditions whose name contains "item". Only the
      // first four get a slot, and each name is also the key into m_itemIcons.
      List<IStoryCondition> result_item = quest.Conditions.FindAll((IStoryCondition x) => x.Type == StoryConditionType.VariableMore && x.Name.Contains("item"));
      this.m_missingItemCount = 0;
      if(result_item.Count > 0)
      {
                this.m_itemImage[0].sprite = this.m_itemIcons[result_item[0].Name];
                this.m_itemImage[0].transform.parent.gameObject.SetActive(true);
                // An item counts as owned when its name exists as a storyline variable at all; the
                // variable's value is not compared.
                if (ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(result_item[0].Name))
                {
                    this.m_itemImage[0].color = new Color(1f, 1f, 1f, 1f);
                    this.m_itemCheck[0].gameObject.SetActive(true);
                }
                else
                {
                    // A later missing slot overwrites this name, so with several missing items it
                    // holds the last one; OnClick checks the count before it uses the name.
                    this.m_misiingItem = result_item[0].Name;
                    this.m_missingItemCount++;
                    this.m_itemImage[0].color = new Color(1f, 1f, 1f, 0.33f);
                    this.m_itemCheck[0].gameObject.SetActive(false);
                }
            }
            // Slots 1 to 3 repeat slot 0's steps for the next requirement, each only when the list
            // is long enough.
            if (result_item.Count > 1)
            {
                this.m_itemImage[1].sprite = this.m_itemIcons[result_item[1].Name];
                this.m_itemImage[1].transform.parent.gameObject.SetActive(true);
                if (ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(result_item[1].Name))
                {
                    this.m_itemImage[1].color = new Color(1f, 1f, 1f, 1f);
                    this.m_itemCheck[1].gameObject.SetActive(true);
                }
                else
                {
                    this.m_misiingItem = result_item[1].Name;
                    this.m_missingItemCount++;
                    this.m_itemImage[1].color = new Color(1f, 1f, 1f, 0.33f);
                    this.m_itemCheck[1].gameObject.SetActive(false);
                }
            }
            if (result_item.Count > 2)
            {
                this.m_itemImage[2].sprite = this.m_itemIcons[result_item[2].Name];
                this.m_itemImage[2].transform.parent.gameObject.SetActive(true);
                if (ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(result_item[2].Name))
                {
                    this.m_itemImage[2].color = new Color(1f, 1f, 1f, 1f);
                    this.m_itemCheck[2].gameObject.SetActive(true);
                }
                else
                {
                    this.m_misiingItem = result_item[2].Name;
                    this.m_missingItemCount++;
                    this.m_itemImage[2].color = new Color(1f, 1f, 1f, 0.33f);
                    this.m_itemCheck[2].gameObject.SetActive(false);
                }
            }
            if (result_item.Count > 3)
            {
                this.m_itemImage[3].sprite = this.m_itemIcons[result_item[3].Name];
                this.m_itemImage[3].transform.parent.gameObject.SetActive(true);
                if (ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(result_item[3].Name))
                {
                    this.m_itemImage[3].color = new Color(1f, 1f, 1f, 1f);
                    this.m_itemCheck[3].gameObject.SetActive(true);
                }
                else
                {
                    this.m_misiingItem = result_item[3].Name;
                    this.m_missingItemCount++;
                    this.m_itemImage[3].color = new Color(1f, 1f, 1f, 0.33f);
                    this.m_itemCheck[3].gameObject.SetActive(false);
                }
            }


            // The star cost is the PaidByCurrency condition named after the gold star currency;
            // when none exists, storyCondition is null and m_starCount stays -1.
            IStoryCondition storyCondition = quest.Conditions.Find((IStoryCondition x) => 
                    x.Type == StoryConditionType.PaidByCurrency && x.Name == ApplicationContainer.Instance.GlobalConst.GOLD_STAR);

            if(storyCondition != null){
                // TryParse writes 0 when Value does not parse, so such a value still counts below
                // as a cost of 0.
                int.TryParse(storyCondition.Value, out this.m_starCount);
            }

            // Because m_starCount is tested first, the paid-key lookup runs only when a condition
            // was found. The key joins the condition's index in the list with the quest ID, so
            // index 2 of quest q5 gives condition_2_of_q5_payed. If that key exists, the cost is
            // treated as settled and the arrow replaces the star.
            if (this.m_starCount != -1 && 
            !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("condition_{0}_of_{1}_payed", quest.Conditions.IndexOf(storyCondition), quest.QuestID)))
      {
        // A balance of 3 stars against a cost of 5 marks the row short and greys the star; the
        // cost text is shown either way.
        if (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR) < this.m_starCount)
        {
          this.m_insufficientCurrency = true;
          this.m_star.color = new Color(0.5f, 0.5f, 0.5f);
        }
        this.m_starCountText.text = this.m_starCount.ToString();
        this.m_starCountText.gameObject.SetActive(true);
        this.m_star.gameObject.SetActive(true);
        this.m_arrow.gameObject.SetActive(false);
      }
      else
      {
        this.m_starCount = 0;
        this.m_star.gameObject.SetActive(false);
        this.m_starCountText.gameObject.SetActive(false);
        this.m_arrow.gameObject.SetActive(true);
      }
      // The title comes from the localization key Quest/ plus the quest ID, and the icon is looked
      // up by the quest type's name.
      this.m_questName.text = LocalizationManager.GetTranslation("Quest/" + quest.QuestID, true, 0, true, false, null, null);
      this.m_questIcon.sprite = this.m_taskIcons[quest.Type.ToString()];
    }

    /// <summary>
    /// The checks run from the largest combined shortfall down, and each shows one tip and returns:
    /// short of stars with several items missing, short of stars with one missing, stars only,
    /// several items, then one item. A row short of stars with two items missing gives the
    /// missing_few_items_stars tip. The callback runs only when nothing is missing.
    /// </summary>
    public void OnClick()
    {
      if (this.m_insufficientCurrency && this.m_missingItemCount > 1)
      {
        ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/missing_few_items_stars", true, 0, true, false, null, null), null);
        return;
      }
      if (this.m_insufficientCurrency && this.m_misiingItem != string.Empty)
      {
        // The base text is formatted with the item's localized name from its Tools/ key, and the
        // tip also carries that item's icon.
        ApplicationContainer.Instance.UIController.ShowTips(string.Format(LocalizationManager.GetTranslation("UIWindows/insufficient_star_item_messageBase", true, 0, true, false, null, null), LocalizationManager.GetTranslation("Tools/" + this.m_misiingItem, true, 0, true, false, null, null)), this.m_itemIcons[this.m_misiingItem], null);
        return;
      }
      if (this.m_insufficientCurrency)
      {
        ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/insufficient_star_messageBase", true, 0, true, false, null, null), null);
        return;
      }
      if (this.m_missingItemCount > 1)
      {
        ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("UIWindows/missing_few_items", true, 0, true, false, null, null), null);
        return;
      }
      if (this.m_misiingItem != string.Empty)
      {
        ApplicationContainer.Instance.UIController.ShowTips(string.Format(LocalizationManager.GetTranslation("UIWindows/missing_item_messageBase", true, 0, true, false, null, null), LocalizationManager.GetTranslation("Tools/" + this.m_misiingItem, true, 0, true, false, null, null)), this.m_itemIcons[this.m_misiingItem], null);
        return;
      }
      // The callback gets this row and the star cost, which is 0 when no unpaid cost was shown.
      this.m_onClick(this, this.m_starCount);
    }

    [SerializeField]
    private Image m_questIcon;

    /// <summary>
    /// Needs at least four entries, since Initialize indexes 0 to 3; each image's parent object is
    /// what gets shown or hidden.
    /// </summary>
    [SerializeField]
    private List<Image> m_itemImage;

    /// <summary>
    /// Parallel to m_itemImage: index n holds the check mark for item slot n.
    /// </summary>
    [SerializeField]
    private List<Image> m_itemCheck;

    [SerializeField]
    private Button m_purchaseButton;

    [SerializeField]
    private Image m_star;

    [SerializeField]
    private Image m_arrow;

    [SerializeField]
    private TextMeshProUGUI m_starCountText;

    [SerializeField]
    private TextMeshProUGUI m_questName;

    [SerializeField]
    private SpriteContainer m_taskIcons;

    [SerializeField]
    private SpriteContainer m_itemIcons;

    [SerializeField]
    private Transform m_starEndTransform;

    private IQuest m_quest;

    private Action<QuestTabItem, int> m_onClick;

    private bool m_insufficientCurrency;

    private int m_starCount;

    private string m_misiingItem;

    private int m_missingItemCount;
  }
}
