/*
 * One portrait tile in the characters panel. Initialize stores the character key, a copy of its
 * data strings and an optional fingerprint sprite, and sizes the tile and its avatar and shadow
 * images to the screen. OnCharacterClick later hands those stored values to the event holder to
 * open the profile window, hides the tile strip and closes the bottom tabs, so Initialize must run
 * before any click.
 */
using Assets.Scripts.System;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.CharactersPanel
{
	public class CharacterElement : MonoBehaviour
	{
		[SerializeField]
		private Image m_avatar;

		[SerializeField]
		private Image m_shadow;

		[SerializeField]
		private RectTransform m_rect;

		[SerializeField]
		private RectTransform m_avatarRect;

		[SerializeField]
		private RectTransform m_shadowRect;

		private string m_key = string.Empty;
		private List<string> m_characterDataElement;

		private Sprite m_fingerprint;

		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### ПУБЛИЧНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Инициализирует объект.
		/// </summary>
		/// <param name="avatar">Спрайт объекта.</param>
		/// <param name="sizeDelta">Размер объекта.</param>
		/// <param name="key">Ключ элемента.</param>
		/// <param name="characterDataElement">Данные об объекте.</param>
		/// <param name="fingerptint">Фото объекта.</param>
		public void Initialize(Sprite avatar, Vector2 sizeDelta, string key, List<string> characterDataElement, Sprite fingerptint)
		{
			this.m_avatar.sprite = avatar;
			this.m_rect.sizeDelta = sizeDelta;

			// Scales the sprite's pixel size by current screen width over the base width, e.g. a
			// 200-pixel-wide avatar on a screen twice the base width becomes 400 wide; the shadow
			// line does the same with its own sprite.
			this.m_avatarRect.sizeDelta = avatar.rect.size * Screen.width / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_WIDTH;
			this.m_shadowRect.sizeDelta = this.m_shadow.sprite.rect.size * Screen.width / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_WIDTH;

			this.m_key = key;
			// A new list, so later edits to the caller's list do not change what this tile shows.
			this.m_characterDataElement = new List<string>(characterDataElement);
			this.m_fingerprint = fingerptint;
		}

		/// <summary>
		/// Показать профиль описываемого человека.
		/// </summary>
		public void OnCharacterClick()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.ShowCharacterProfileWindow(this.m_key, this.m_characterDataElement, this.m_avatar.sprite, this.m_fingerprint);
			// Passing false hides the panel's tile container; the profile window's close handler
			// passes true to bring it back.
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharacters(false);
			Singleton<ApplicationContainer>.Instance.EventHolder.OnIngamePanelCloseBottomTabs();
		}

		#endregion

		#endregion
	}
}
