using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
	/// <summary>
	/// Манипулирует группой объектов-спрайтов.
	/// </summary>
	public class SpriteRendererGroup : MonoBehaviour
	{
		[SerializeField]
		private List<SpriteRenderer> m_activeElements;

		[SerializeField]
		private List<SpriteRenderer> m_inactiveElements;

		[SerializeField]
		private List<SpriteRenderer> m_deactivateElements;

		[SerializeField]
		private List<GameObject> m_animationAnchors;

		[SerializeField]
		private List<Vector3> m_animationScales;

		[SerializeField]
		private bool m_isNeedToScroll;

		[SerializeField]
		private float m_waitTime = 3f;

		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### СВОЙСТВА ###

		/// <summary>
		/// Находится ли объект в состояние прокручивания.
		/// </summary>
		public bool IsNeedToScroll
		{
			get
			{
				return m_isNeedToScroll;
			}

			set
			{
				m_isNeedToScroll = value;
			}
		}

		#endregion

		#region ### ПУБЛИЧНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Устанавливает уровень прогресса этой группы (улучшение группы).
		/// </summary>
		public void SetProgress()
		{
			// Snaps the group to its finished state without animation: active sprites are shown at
			// full alpha, inactive ones are hidden at zero alpha.
			foreach (SpriteRenderer element in this.m_activeElements)
			{
				element.gameObject.SetActive(true);
				element.color = new Color(element.color.r, element.color.g, element.color.b, 1F);
			}

			foreach (SpriteRenderer element in this.m_inactiveElements)
			{
				element.gameObject.SetActive(false);
				element.color = new Color(element.color.r, element.color.g, element.color.b, 0F);
			}
		}

		/// <summary>
		/// Устанавливает уровень прогресса для деактивированных элементов.
		/// </summary>
		public void SetDeactivateProgress()
		{
			foreach (SpriteRenderer element in this.m_deactivateElements)
			{
				element.gameObject.SetActive(false);
				element.color = new Color(element.color.r, element.color.g, element.color.b, 0F);
			}
		}

		/// <summary>
		/// Анимирует установление текущего уровня прогресса.
		/// </summary>
		/// <param name="magicAnimation">Ссылка на анимацию появления активных элементов.</param>
		/// <param name="fadeTime">Время проявления.</param>
		/// <param name="onFinishUpgradeEvent">Метод обратного вызова.</param>
		/// <param name="deactivateSprite">Отключать объекты, степень прозрачности которых равна нулю.</param>
		public void SetUpgrade(GameObject magicAnimation, float fadeTime, Action onFinishUpgradeEvent, bool deactivateSprite = true)
		{
			// The sound plays once per call, whatever the number of elements.
			Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Starbuild Magic");

			foreach (SpriteRenderer element in this.m_activeElements)
			{
				StartCoroutine(this.Fade(1, fadeTime, element, deactivateSprite));
			}

			foreach (SpriteRenderer element in this.m_inactiveElements)
			{
				StartCoroutine(this.Fade(-1, fadeTime, element, deactivateSprite));
			}

			// m_animationScales is read by the same index as m_animationAnchors, so it needs at
			// least as many entries.
			for (int i = 0; i < this.m_animationAnchors.Count; i++)
			{
				GameObject animation = Instantiate(magicAnimation, this.m_animationAnchors[i].transform);
				animation.transform.localPosition = Vector3.zero;
				animation.transform.localScale = this.m_animationScales[i];
				// The effect lives exactly as long as the callback delay below.
				DestroyObject(animation, this.m_waitTime);
			}

			// The callback waits m_waitTime, not fadeTime, so the fades and the callback end
			// independently of each other.
			StartCoroutine(this.WaitTime(this.m_waitTime, onFinishUpgradeEvent));
		}

		/// <summary>
		/// Отключает спрайт.
		/// </summary>
		/// <param name="fadeTime">Время проявления.</param>
		public void Deactivate(float fadeTime)
		{
			foreach (SpriteRenderer element in this.m_deactivateElements)
			{
				StartCoroutine(this.Fade(-1, fadeTime, element, true));
			}
		}

		#endregion

		#region ### ПРИВАТНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Задержка для запуска события обратного вызова.
		/// </summary>
		/// <param name="waitTime">Время задержки.</param>
		/// <param name="onFinish">Событие обратного вызова.</param>
		private IEnumerator WaitTime(float waitTime, Action onFinish)
		{
			yield return new WaitForSeconds(waitTime);
			onFinish?.Invoke();
		}

		/// <summary>
		/// Изменяет видимость объекта.
		/// </summary>
		/// <param name="factor">Значение факктора.</param>
		/// <param name="fadeTime">Время проявления.</param>
		/// <param name="spriteRenderer">Управляемый объект.</param>
		/// <param name="deactivateSprite">Отключать объекты, степень прозрачности которых равна нулю.</param>
		private IEnumerator Fade(int factor, float fadeTime, SpriteRenderer spriteRenderer, bool deactivateSprite = true)
		{
			// Fades start from the current alpha, not from 0 or 1. For example, fading out from
			// 0.4 over 2 s reaches zero after 0.8 s, and the clamp holds it there.
			float startTime = Time.time;
			float alpha = spriteRenderer.color.a;

			// The object is enabled first so that a fade-in of a hidden sprite is visible from the
			// first frame.
			spriteRenderer.gameObject.SetActive(true);
			do
			{
				// If the component is disabled mid-fade, the loop stops and the end value below is
				// applied at once.
				if(this.isActiveAndEnabled == false)
				{
					break;
				}

				this.SetAlpha(alpha + (factor * (Time.time - startTime) / fadeTime), spriteRenderer, deactivateSprite);
				yield return null;
			}
			while(Time.time < startTime + fadeTime);

			// The last frame usually stops short of the end, so the exact end alpha is set here.
			if(factor > 0)
			{
				this.SetAlpha(1F, spriteRenderer, deactivateSprite);
			}
			else
			{
				this.SetAlpha(0F, spriteRenderer, deactivateSprite);
			}
		}

		/// <summary>
		/// Устанавливает уровень прозрачности спрайт-объекта.
		/// </summary>
		/// <param name="alpha">Уровень прозрачности.</param>
		/// <param name="spriteRenderer">Ссылка на спрайт-рендер.</param>
		/// <param name="deactivateSprite">Отключать объекты, степень прозрачности которых равна нулю.</param>
		private void SetAlpha(float alpha, SpriteRenderer spriteRenderer, bool deactivateSprite = true)
		{
			// The start alpha plus the elapsed offset can leave 0..1, so it is clamped.
			float checkAlpha = Mathf.Clamp01(alpha);

			if(checkAlpha > 0F)
			{
				spriteRenderer.gameObject.SetActive(true);
				spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, checkAlpha);
			}
			else
			{
				// At zero the color is not written, and only deactivateSprite decides whether the
				// object stays active.
				spriteRenderer.gameObject.SetActive(!deactivateSprite);
			}
		}

		#endregion

		#endregion
	}
}
