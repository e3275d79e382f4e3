/*
 * Builds a horizontally scrolled strip of character tiles from storyline variable keys. Initialize
 * subscribes to the event holder, then makes three passes over the keys: the first registers each
 * character that has a "_mainData" key and a sprite, the second adds its "_fingerprint" key, and
 * the third adds conclusion names from keys shaped "characterInfo|key|name". One tile is then
 * created per registered character. The scroll buttons step through positions 0 to Count-3, both
 * disabled while a coroutine scrolls and the valid ones re-enabled at its end.
 */
using Assets.Scripts.System;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace Assets.Scripts.UI.Panel.CharactersPanel
{
	internal class CharactersPanel : ObjectPanel
	{
		[SerializeField]
		private List<Button> m_characterSlot;

		[SerializeField]
		private SpriteContainer m_characterSprite;

		[SerializeField]
		private Button m_scrollLeft;
		
		[SerializeField]
		private Button m_scrollRight;
		
		[SerializeField]
		private RectTransform m_playerObject;
		
		[SerializeField]
		private Transform m_container;
		
		[SerializeField]
		private ScrollRect m_leaderBord;

		private int m_page;
		private Dictionary<string, List<string>> m_characterData;
		private int m_nextLevelNumber;

		private float m_portraitWidth;
		private float m_portraitHeight;

		private int m_currentPosition;

		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### ПУБЛИЧНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Инициализирует панель показа доступных для изучения объектов.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.InitEvents();

			m_characterSprite.Initialize();

			// Both sizes scale by screen width over 1920, so the 550:1000 ratio holds, e.g. a
			// 960-wide screen gives 275 by 500.
			m_portraitWidth = (550) * (float)Screen.width / 1920;
			m_portraitHeight = (1000) * (float)Screen.width / 1920;

			m_characterData = new Dictionary<string, List<string>>();

			foreach (string characterText in Singleton<ApplicationContainer>.Instance.StorylineController.Variables.Keys)
			{
				if (characterText.Contains("characterInfo_") &&
										   characterText.Contains("_mainData"))
				{
					// "characterInfo_X_mainData" splits into "characterInfo", "X", "mainData", so
					// part 1 is the character key.
					string[] characterTextPart = characterText.Split('_');
					string characterKey = characterTextPart[1];

					// Only characters with a sprite get an entry; the duplicate check keeps the
					// first matching key. The list starts with the mainData key, which
					// CreateCharacterElement removes again.
					if (this.m_characterSprite.ContainsKey(characterKey) &&
						!m_characterData.ContainsKey(characterKey))
					{
						m_characterData.Add(characterKey, new List<string>());
						m_characterData[characterKey].Add(characterText);
					}
				}
			}

			foreach (string characterText in Singleton<ApplicationContainer>.Instance.StorylineController.Variables.Keys)
			{
				if (characterText.Contains("characterInfo_") &&
										   characterText.Contains("_fingerprint"))
				{
					string[] characterTextPart = characterText.Split('_');
					string characterKey = characterTextPart[1];

					// Fingerprint keys attach only to characters registered by the first pass, so
					// this loop must come after it.
					if (m_characterData.ContainsKey(characterKey))
					{
						m_characterData[characterKey].Add(characterText);
					}
				}
			}

			foreach (string characterText in Singleton<ApplicationContainer>.Instance.StorylineController.Variables.Keys)
			{
				if (characterText.Contains("characterInfo|"))
				{
					// "characterInfo|X|name" splits into "characterInfo", "X", "name"; part 2 is
					// kept as a conclusion name that the profile window translates.
					string[] characterTextPart = characterText.Split('|');
					
					if (m_characterData.ContainsKey(characterTextPart[1]))
					{
						m_characterData[characterTextPart[1]].Add(characterTextPart[2]);
					}
				}
			}

			foreach (KeyValuePair<string, List<string>> element in this.m_characterData)
			{
				// Tile order follows the dictionary's enumeration order.
				this.CreateCharacterElement(element.Key, this.m_characterSprite[element.Key]);
			}

			m_currentPosition = 0;
			// Turning both buttons off first matters because ActivateButtons(true) only ever
			// enables; it then enables just those valid for position 0.
			ActivateButtons(false);
			ActivateButtons(true);
		}

		/// <summary>
		/// Инициализирует события панели.
		/// </summary>
		private void InitEvents()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseCharactersPanelEvent += this.OnClose;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharactersEvent += this.ShowCharacters;
		}

		/// <summary>
		/// Оставливает события панели.
		/// </summary>
		private void UnInitEvents()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseCharactersPanelEvent -= this.OnClose;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharactersEvent -= this.ShowCharacters;
		}

		/// <summary>
		/// Открытие панели.
		/// </summary>
		public override void Show()
		{
			base.Show();
		}

		/// <summary>
		/// Закрывает панель.
		/// </summary>
		public override void Close()
		{
			base.Close();

			this.UnInitEvents();

			// Handlers are removed before destruction so the event holder keeps no delegates
			// pointing at a destroyed panel.
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Закрытие панели.
		/// </summary>
		public void OnClose()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);

			Singleton<ApplicationContainer>.Instance.EventHolder.OnIngamePanelCloseBottomTabs();
		}

		/// <summary>
		/// Обработка нажатия кнопки скроллинга.
		/// </summary>
		/// <param name="direction">Направление прокрутки.</param>
		public void OnScrollButtonClick(int direction)
		{
			ActivateButtons(false);

			// Scroll positions run from 0 to Count-3, and the target is the new position over that
			// range, e.g. with 5 characters stepping right from 0 gives 1/2 = 0.5.
			float portion = (m_currentPosition + direction) / (float)(m_characterData.Count - 3);
			m_currentPosition += direction;
			StartCoroutine(ScrollContent(portion, 0.5f));
		}

		#endregion

		#region ### ПРИВАТНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Создание внешнего вида данных о объекте.
		/// </summary>
		/// <param name="character">Ключ объекта.</param>
		/// <param name="sprite">Спрайт объекта.</param>
		private void CreateCharacterElement(string character, Sprite sprite)
		{
			// Stays null when no fingerprint key was collected or the sprite container lacks that
			// key; the profile window then hides its fingerprint image.
			Sprite fingerprint = null;

			// Removing the mainData and fingerprint keys leaves only conclusion names in the list
			// given to the tile.
			if (this.m_characterData[character].Contains($"characterInfo_{ character }_mainData"))
			{
				this.m_characterData[character].Remove($"characterInfo_{ character }_mainData");
			}

			if (this.m_characterData[character].Contains($"characterInfo_{ character }_fingerprint"))
			{
				this.m_characterData[character].Remove($"characterInfo_{ character }_fingerprint");

				if (this.m_characterSprite.ContainsKey($"characterInfo_{ character }_fingerprint"))
				{
					fingerprint = this.m_characterSprite[$"characterInfo_{ character }_fingerprint"];
				}
			}

			CharacterElement levelButton = Instantiate(this.m_playerObject, this.m_container).GetComponent<CharacterElement>();
			levelButton.Initialize(sprite, new Vector2(m_portraitWidth, m_portraitHeight), character, this.m_characterData[character], fingerprint);
		}

		/// <summary>
		/// False disables both buttons. True only enables, and only with more than three
		/// characters: right alone at position 0, left alone at Count-3, both in between.
		/// </summary>
		private void ActivateButtons(bool areActive)
		{
			if (areActive == false)
			{
				m_scrollLeft.interactable = false;
				m_scrollRight.interactable = false;
			}
			else if (m_characterData.Count > 3)
			{
				if (m_currentPosition == 0)
				{
					m_scrollRight.interactable = true;
				}
				else if (m_currentPosition == m_characterData.Count - 3)
				{
					m_scrollLeft.interactable = true;
				}
				else
				{
					m_scrollLeft.interactable = true;
					m_scrollRight.interactable = true;
				}
			}
		}

		/// <summary>
		/// Handler for the show-characters event; toggles the whole tile container while a profile
		/// is open.
		/// </summary>
		private void ShowCharacters(bool isShow)
		{
			this.m_container.gameObject.SetActive(isShow);
		}
		
		/// <summary>
		/// Плавная прокрутка содержимого.
		/// </summary>
		/// <param name="endPosition">Конечная позиция полосы прокрутки.</param>
		/// <param name="scrollTime">Время прокрутки.</param>
		private IEnumerator ScrollContent(float endPosition, float scrollTime)
		{
			float time = 0F;
			// Lerps from the current position to the target over scrollTime; the final assignment
			// snaps exactly to the target since the loop may stop short of it.
			float startPosition = m_leaderBord.horizontalNormalizedPosition;
			while (time < scrollTime)
			{
				m_leaderBord.horizontalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, time / scrollTime);
				time += Time.deltaTime;
				yield return null;
			}

			m_leaderBord.horizontalNormalizedPosition = endPosition;
			ActivateButtons(true);
		}
		#endregion
		#endregion
	}
}
