/*
 * Fills one task row with an image, text and star count, and sizes it in proportion to the screen
 * height.
 */
using Assets.Scripts.System.Application;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.UI.Window.TaskWindow
{
	public class TaskElement : MonoBehaviour
	{
		private const float BASE_WIDTH = 920f;

		private const float BASE_HEIGHT = 180f;

		[SerializeField]
		private RectTransform m_rectTransform;

		[SerializeField]
		private Image m_taskImage;

		[SerializeField]
		private TextMeshProUGUI m_taskText;

		[SerializeField]
		private TextMeshProUGUI m_starCountText;

		[SerializeField]
		private Transform m_starTransform;

		private int m_starCount;

		private int m_idItem = -1;

		public void Initialize(Sprite taskSprite, string taskText, int starCount, int id)
		{
			m_starCount = starCount;
			m_taskImage.sprite = taskSprite;
			m_taskText.text = taskText;
			m_starCountText.text = starCount.ToString();
			m_idItem = id;
			m_starCountText.text = m_starCount.ToString();
			// Both sides scale by Screen.height / BASE_SCREEN_HEIGHT. At twice the base height the
			// row becomes 1840 by 360; at the base height it stays 920 by 180.
			m_rectTransform.sizeDelta = new Vector2(BASE_WIDTH * Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT, BASE_HEIGHT * Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT);
		}

		public void OnBuyButtonClick()
		{
		}
	}
}
