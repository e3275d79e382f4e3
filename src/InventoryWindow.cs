/*
 * Non-modal inventory window that pages through item names eight at a time. Initialize collects
 * every storyline variable key containing "item_" and subscribes to the inventory-close event,
 * which Close unsubscribes. m_page picks which slice ShowPage puts on the slot buttons. The scroll
 * buttons are enabled only when a page exists in that direction. Clicking a slot opens the item
 * description window with texts localized under the "Tools/" prefix and the item's sprite.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Window;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryWindow : ObjectWindow
{
    public override bool IsModal
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Slots per page. Slot i on page p shows m_items[p * SLOT_COUNT + i] in both ShowPage and
    /// OnItemClick.
    /// </summary>
    private const int SLOT_COUNT = 8;

    [SerializeField]
    private List<Button> m_itemSlot;
    [SerializeField]
    private SpriteContainer m_itemSprite;
    [SerializeField]
    private Button m_scrollLeft;
    [SerializeField]
    private Button m_scrollRight;

    private List<string> m_items;
    private int m_page;

    public override void Initialize()
    {
        base.Initialize();
        m_itemSprite.Initialize();
        InitEvents();

        m_items = new List<string>();
        // Only the key names are used, not the values, so items appear in the order the Keys
        // collection enumerates them.
        foreach (string name in ApplicationContainer.Instance.StorylineController.Variables.Keys)
        { 
            if (name.Contains("item_"))
            {
                m_items.Add(name);
            }
        }
    }

    private void InitEvents()
    {
        ApplicationContainer.Instance.EventHolder.OnCloseInventoryWindowEvent += OnClose;
    }

    private void UnInitEvents()
    {
        ApplicationContainer.Instance.EventHolder.OnCloseInventoryWindowEvent -= OnClose;
    }

    public override void Show()
    {
        base.Show();
        ShowPage();
    }

    public override void Close()
    {
        base.Close();
        UnInitEvents();
    }

    public void OnItemClick(int index)
    {
        // index is the slot on the current page. For example, slot 3 on page 1 is item 11.
        string name = m_items[m_page * SLOT_COUNT + index];
        ApplicationContainer.Instance.UIController.ShowItemDescryptionWindow(LocalizationManager.GetTranslation("Tools/" + name),
            LocalizationManager.GetTranslation("Tools/" + name + "_descryption"), m_itemSprite[m_items[m_page * SLOT_COUNT + index]]);
    }

    public void ScrollLeftButtonClick()
    {
        m_page--;
        ShowPage();
    }

    public void ScrollRightButtonClick()
    {
        m_page++;
        ShowPage();
    }

    public void OnClose()
    {
        ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        ApplicationContainer.Instance.EventHolder.OnIngamePanelCloseBottomTabs();
    }

    private void ShowPage()
    {
        if (m_page == 0)
        {
            m_scrollLeft.interactable = false;
        }
        else
        {
             m_scrollLeft.interactable = true;
        }

        // (Count - 1) / SLOT_COUNT is the last page index: 17 items give 16 / 8 = 2, so pages 0 to
        // 2. With no items, integer division of -1 by 8 gives 0, so page 0 disables both buttons.
        if (m_page == (m_items.Count - 1) / SLOT_COUNT)
        {
            m_scrollRight.interactable = false;
        }
        else
        {
            m_scrollRight.interactable = true;
        }

        int i = 0;
        // The first loop fills slots that have an item on this page, and the second continues from
        // where it stopped to hide the rest. For example, 17 items on page 2 show slot 0 only.
        for (; i < SLOT_COUNT && m_page * SLOT_COUNT + i < m_items.Count; i++)
        {
            m_itemSlot[i].gameObject.SetActive(true);
            m_itemSlot[i].image.sprite = m_itemSprite[m_items[m_page * SLOT_COUNT + i]];
        }
        for (; i < SLOT_COUNT; i++)
        {
            m_itemSlot[i].gameObject.SetActive(false);
        }
    }
}
