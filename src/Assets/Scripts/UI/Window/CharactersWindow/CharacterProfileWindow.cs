/*
 * Fills a profile window from the values a character tile passes. Header, main text and
 * fingerprint text come from localization keys built from the character key, and each data string
 * is translated under "ExamConclusions/" and listed below a formatted heading. The character image
 * is shown at native size scaled to screen height; the fingerprint image and text appear only when
 * a fingerprint sprite is given. Closing reports to the event holder and asks the characters panel
 * to show its tiles again.
 */
using Assets.Scripts.System;
using Assets.Scripts.System.Application;
using I2.Loc;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.CharactersWindow
{
	internal class CharacterProfileWindow : ObjectWindow
	{
		[SerializeField]
		private TextMeshProUGUI m_header;

		[SerializeField]
		private TextMeshProUGUI m_mainData;

		[SerializeField]
		private TextMeshProUGUI m_fingerprintData;

		[SerializeField]
		private TextMeshProUGUI m_additionalData;

		[SerializeField]
		private Image m_mainImage;

		[SerializeField]
		private Image m_fingerprintImage;

		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### ПУБЛИЧНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Инициализирует профиль объекта.
		/// </summary>
		/// <param name="character">Имя объекта.</param>
		/// <param name="data">Данные об объекте.</param>
		/// <param name="characterImage">Рисунок объекта.</param>
		/// <param name="fingerprint">Отпечаток объекта.</param>
		public void Initialize(string character, List<string> data, Sprite characterImage, Sprite fingerprint)
		{
			m_header.text = LocalizationManager.GetTranslation("Characters/" + character);
			m_mainData.text = LocalizationManager.GetTranslation("Characters/characterInfo_" + character + "_mainData");
			m_additionalData.text = string.Empty;

			if(data.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				// The heading translation is used as a format string, with the translated
				// character name as its {0}.
				sb.AppendFormat(LocalizationManager.GetTranslation("Characters/characterExamInfo_header"), m_header.text);

				foreach(string header in data)
				{
					// Each conclusion goes on its own line after "\n\r"; with an empty list the
					// additional text stays empty.
					sb.Append("\n\r");
					sb.Append(LocalizationManager.GetTranslation("ExamConclusions/" + header));
				}

				m_additionalData.text = sb.ToString();
			}

			m_mainImage.sprite = characterImage;
			m_mainImage.SetNativeSize();
			// SetNativeSize first gives the sprite's pixel size, then a uniform scale of screen
			// height over base height, e.g. twice the base height doubles the image.
			m_mainImage.transform.localScale = Vector3.one * Screen.height / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;

			if (fingerprint != null)
			{
				m_fingerprintImage.gameObject.SetActive(true);

				m_fingerprintImage.sprite = fingerprint;

				m_fingerprintData.text = LocalizationManager.GetTranslation($"Characters/characterInfo_{ character }_fingerprint");
			}
			else
			{
				m_fingerprintImage.gameObject.SetActive(false);

				m_fingerprintData.text = string.Empty;
			}
		}

		/// <summary>
		/// Обработка нажатие на кнопку закрытия.
		/// </summary>
		public void OnCloseButtonClick()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
			// Undoes the hide done by the tile click, showing the panel's tile container again.
			Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharacters(true);
		}

		/// <summary>
		/// Закрытие окна.
		/// </summary>
		public override void Close()
		{
			base.Close();

			Destroy(this.gameObject);
		}

		#endregion

		#endregion
	}
}
