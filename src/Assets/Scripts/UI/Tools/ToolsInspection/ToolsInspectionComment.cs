/*
 * Holds references to a comment's Text and fill Image, set in the inspector and exposed for other
 * code to read or replace. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools.ToolsInspection
{
  public class ToolsInspectionComment : MonoBehaviour
  {
    public Text CommentText
    {
      get
      {
        return this.m_commentText;
      }
      set
      {
        this.m_commentText = value;
      }
    }

    public Image FillImage
    {
      get
      {
        return this.m_fillImage;
      }
      set
      {
        this.m_fillImage = value;
      }
    }

    [SerializeField]
    private Text m_commentText;

    [SerializeField]
    private Image m_fillImage;
  }
}
