/*
 * One profile entry in a toggle group. Initialize leaves it blank and non-interactive, and
 * SetNames fills in a profile name and switches it on when that name matches the current profile.
 * OnChangeToggle recolours the text and background and, when switched on, raises the
 * profile-selection event with the name. RefreshState clears the entry again.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
  public class ToggleTool : MonoBehaviour
  {
    /// <summary>
    /// Empty until SetNames gives the entry a name.
    /// </summary>
    public string NamePlayer
    {
      get
      {
        return this.m_text.text;
      }
    }

    public void Initialize(ToggleGroup group)
    {
      this.m_toggle.interactable = false;
      this.m_text.text = string.Empty;
      this.m_toggle.group = group;
      this.m_back.gameObject.SetActive(false);
    }

    public void SetNames(string profileName)
    {
      this.m_back.gameObject.SetActive(true);
      // The background starts fully transparent and becomes opaque only for the current profile.
      this.m_back.color = new Color(this.m_back.color.r, this.m_back.color.g, this.m_back.color.b, 0f);
      this.m_text.text = profileName;
      this.m_toggle.interactable = true;
      if (profileName == ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae)
      {
        this.m_toggle.isOn = true;
        this.m_back.color = new Color(this.m_back.color.r, this.m_back.color.g, this.m_back.color.b, 255f);
      }
    }

    public void OnChangeToggle()
    {
      this.m_back.gameObject.SetActive(true);
      if (this.m_toggle.isOn)
      {
        this.m_text.color = this.m_colorOn;
        this.m_back.color = new Color(this.m_back.color.r, this.m_back.color.g, this.m_back.color.b, 255f);
        ApplicationContainer.Instance.EventHolder.OnSelectProfile(this.m_text.text);
        return;
      }
      this.m_text.color = this.m_colorOff;
      this.m_back.color = new Color(this.m_back.color.r, this.m_back.color.g, this.m_back.color.b, 0f);
    }

    public void RefreshState()
    {
      // Unlike Initialize, this leaves the toggle's interactable state unchanged.
      this.m_toggle.isOn = false;
      this.m_text.text = string.Empty;
      this.m_back.gameObject.SetActive(false);
    }

    [SerializeField]
    private Toggle m_toggle;

    [SerializeField]
    private Text m_text;

    [SerializeField]
    private Image m_back;

    [SerializeField]
    private Color m_colorOn = Color.white;

    [SerializeField]
    private Color m_colorOff = Color.white;
  }
}
