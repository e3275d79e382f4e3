/*
 * Adds an icon to a Tips message: the base setup and timer run first, then the icon sprite is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
  internal class TipsWithIcon : Tips
  {
    public void Initialize(string message, Sprite sprite, global::System.Action onFinish)
    {
      Initialize(message, onFinish);
      m_icon.sprite = sprite;
    }

    [SerializeField]
    private Image m_icon;
  }
}
