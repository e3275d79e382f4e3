/*
 * Message window with an optional header, message, button label and image. Its four Initialize
 * overloads differ in how the image is supplied: by key from m_spriteContainer or as a Sprite.
 * Each overload stores the callback and forwards the message and callback to the base Initialize.
 * OK runs the stored callback, if any, and then asks EventHolder to close the window; Close
 * destroys the GameObject after the base close.
 */
namespace Assets.Scripts.UI.Window.MessageWindow
{
	using global::System;

	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	using Assets.Scripts.System.Tools;
	using Assets.Scripts.System.Application;

	public class ExtendedMessageWindow : ObjectWindow
	{
		[SerializeField]
		private TextMeshProUGUI m_header;
		[SerializeField]
		private TextMeshProUGUI m_message;
		[SerializeField]
		private TextMeshProUGUI m_button;
		[SerializeField]
		private Image m_image;
		[SerializeField]
		private SpriteContainer m_spriteContainer;
		private Action m_onButton;

		public void Initialize(string header, string message, string imageKey, string button, Action onButton)
		{
			this.m_onButton = onButton;
			base.Initialize(message, onButton);
			// Each text is set only when both the target field and the argument are non-null, so a
			// null argument keeps the prefab's existing text.
			if (this.m_header != null && header != null)
			{
				this.m_header.text = header;
			}

			if (this.m_button != null && button != null)
			{
				this.m_button.text = button;
			}

			if (this.m_message != null && message != null)
			{
				this.m_message.text = message;
			}

			if (this.m_spriteContainer != null && imageKey != null)
			{
				// The container is initialized before the key lookup, and the looked-up sprite
				// replaces the image's current one.
				this.m_spriteContainer.Initialize();
				this.m_image.sprite = this.m_spriteContainer[imageKey];
			}
		}

		public void Initialize(string header, string message, Sprite image, Action onButton)
		{
			this.m_onButton = onButton;
			base.Initialize(message, onButton);
			if (this.m_header != null && header != null)
			{
				this.m_header.text = header;
			}

			if (this.m_message != null && message != null)
			{
				this.m_message.text = message;
			}

			if (image != null)
			{
				this.m_image.sprite = image;
			}
		}

		public void Initialize(string imageKey, bool realSize, Action onButton)
		{
			this.m_onButton = onButton;
			base.Initialize(string.Empty, onButton);
			if (this.m_spriteContainer != null && imageKey != null)
			{
				this.m_spriteContainer.Initialize();
				this.m_image.sprite = this.m_spriteContainer[imageKey];
				if (realSize)
				{
					this.m_image.SetNativeSize();
					// The scale factor is Screen.height divided by BASE_SCREEN_HEIGHT, so at the
					// base height the image keeps its native size.
					this.m_image.transform.localScale = Vector3.one * (Screen.height / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT);
				}
			}
		}

		/// <summary>
		/// Unlike the header-and-message Sprite overload, this one passes an empty message and
		/// assigns the sprite even when it is null.
		/// </summary>
		public void Initialize(string imageKey, Sprite sprite, Action onButton)
		{
			this.m_onButton = onButton;
			base.Initialize(string.Empty, onButton);
			this.m_image.sprite = sprite;
		}

		/// <summary>
		/// The callback runs before the close request; the Close button path skips the callback.
		/// </summary>
		public void OnOkButtonClick()
		{
			if(this.m_onButton != null)
			{
				this.m_onButton();
			}

			Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
		}

		public void OnCloseButtonClick()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
		}

		public override void Close()
		{
			base.Close();
			Destroy(this.gameObject);
		}
	}
}
