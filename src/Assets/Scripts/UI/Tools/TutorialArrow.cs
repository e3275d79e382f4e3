/*
 * Exposes the tutorial arrow's animator and image. On Start it sizes the arrow's rect to 100 by
 * 100 units at a 1080-pixel screen height and scales in proportion at other heights, so at 720
 * pixels it becomes about 66.7 by 66.7.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
  public class TutorialArrow : MonoBehaviour
  {
    public Animator TutorialArrowAnimator
    {
      get
      {
        return this.m_tutorialArrowAnimator;
      }
      set
      {
        this.m_tutorialArrowAnimator = value;
      }
    }

    public Image TutorialArrowImage
    {
      get
      {
        return this.m_tutorialArrowImage;
      }
      set
      {
        this.m_tutorialArrowImage = value;
      }
    }

    private void Start()
    {
      this.m_tutorialArrowRect.sizeDelta = new Vector2(100f, 100f) * Screen.height / 1080f;
    }

    [SerializeField]
    private Animator m_tutorialArrowAnimator;

    [SerializeField]
    private Image m_tutorialArrowImage;

    [SerializeField]
    private RectTransform m_tutorialArrowRect;
  }
}
