/*
 * Drives one on-board element of the associations level. On Initialize it subscribes to the shared
 * event holder and then answers deactivate, bomb, destroy and bot-click broadcasts until it is
 * destroyed. A player click or a matching bot click marks it active, starts a vertical or
 * horizontal wobble coroutine and reports it through OnItemActive. Combine lifts the element out
 * and centres it, and a bomb pulls each other unmatched element to itself and scatters it to a
 * random point.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Associations
{
	public class Associations_Element : LevelItem
	{
		
		public string Key => m_key;
		private string m_key;
		private int m_direct = 1;
		private int m_directBot = 1;
		private float m_up;
		private float m_down;
		private float m_right;
		private float m_left;

		private bool m_isMoveUp = true;
		private bool m_isMoveRight = true;
		
		/// <summary>
		/// Wobble amplitude and speed in local units: the element swings ±0.15 around where it was
		/// activated at 1.1 units per second, so one full 0.3 swing takes about 0.27 s.
		/// </summary>
		private float m_offsetOscillation = 0.15f;
		private float m_oscillationSpeed = 1.1f;

		private Coroutine m_oscillation;

		private bool m_isStaying;
		private bool m_isActivForStaying;
		private int m_keyInPair = -1;

		private float m_waitTimeForAssociations = 0.25f;
		private float m_bombDeativationTime;
		private float m_bombDeativationDuration = 1f;

		private float m_startZ;
		
		public void Initialize(Sprite sprite, string key)
		{
			base.Initialize(sprite, ElementType.HoElement, false);
			InitEvents();
			m_key = key;
		}

		private void InitEvents()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnAllItemsDeactivateEvent += DeactivateItem;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent += BombActiva;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += DestroySelf;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickEvent += OnBotClick;
		}
		
		private void UnInitEvent()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnAllItemsDeactivateEvent -= DeactivateItem;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent -= BombActiva;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= DestroySelf;
			Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickEvent -= OnBotClick;
		}
		
		public override void OnMouseDown()
		{
			base.OnMouseDown();
		}

		/// <summary>
		/// The matched flag is set before the guard, so even an element that is not animated here
		/// is afterwards skipped by BombActiva.
		/// </summary>
		public void Combine(Action onAnimationFinish, bool destroySelf = true)
		{
			m_isMatchItem = true;
			if (!IsActive || m_isStaying)
			{
				return;
			}
			// Unsubscribing first keeps later bomb, deactivate or destroy broadcasts from
			// interrupting the combine animation.
			UnInitEvent();

			// Shifting z by 5 and raising sortingOrder to 5 draws the element over the other
			// pieces while it travels.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,
				transform.localPosition.z - 5);
			
			m_spriteRenderer.sortingOrder = 5;

			RotateTo(Vector3.zero, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
			
			var destination = new Vector3(0, 0.5f, transform.localPosition.z);
			if (m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				m_oscillation = null;
			}
			// The caller's callback runs before the optional destroy, so it can still use this
			// element.
			MoveTo(destination, () =>
			{
				onAnimationFinish?.Invoke();
				if (destroySelf)
				{
					DestroySelf();
				}
			}, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
		}

		/// <summary>
		/// Splits duration 20/60/20: for 1 s it fades to color in 0.2 s, holds for 0.6 s, then
		/// fades back in 0.2 s to the colour read at call time.
		/// </summary>
		public void HighliteByColor(Color32 color, float duration)
		{
			var currentColor = (Color32)SpriteRenderer.color;
			PaintIn(color, duration * 0.2f, () =>
			{
				StartCoroutine(WaitFor(duration * 0.6f, () =>
				{
					PaintIn(currentColor, duration * 0.2f, null);
				}));
			});
		}

		public void PaintIn(Color32 color, float duration, Action onFinish)
		{
			StartCoroutine(InterpolateColor(SpriteRenderer, (Color32)SpriteRenderer.color, color, duration, onFinish));
		}

		public override void OnMouseUp()
		{
			if (!IsAvailableForClick)
				return;

			base.OnMouseUp();

			if(IsActiveByBot || !IsAvailableForPlayer)
				return;
			
			// A release counts as a click only when the element moved less than 0.1 from
			// m_startPos, and list-type elements never activate here.
			if (!IsActive && Vector3.Distance(m_startPos, transform.localPosition) < 0.1f && m_currentType != ElementType.List)
			{
				// Bounds come from the current y, while m_direct and m_isMoveUp keep their last
				// values, so a restarted wobble resumes in the direction it stopped in.
				m_up = transform.localPosition.y + m_offsetOscillation;
				m_down = transform.localPosition.y - m_offsetOscillation;
				IsActive = true;
				IsTargetedByBot = false;
				m_oscillation = StartCoroutine(Oscillation());

				Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
			}
			else if (IsActive && m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				IsActive = false;
			}
		}

		public void OnBotClick(LevelItem hoElement)
		{
			// Every element receives the bot-click broadcast; only the targeted one reacts,
			// wobbling horizontally instead of vertically.
			if (hoElement != this)
				return;
			
			m_right = transform.localPosition.x + m_offsetOscillation;
			m_left = transform.localPosition.x - m_offsetOscillation;
			IsActive = true;
			m_oscillation = StartCoroutine(BotOscillation());

			Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
		}

		public override void MoveTo(Vector3 endPos, Action onFinish = null, float time = 2)
		{
			// Stopping the wobble first prevents two coroutines from writing localPosition in the
			// same frame.
			if (m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				m_oscillation = null;
			}
			base.MoveTo(endPos, onFinish, time);
		}

		public void SetStartZ(float startZ)
		{
			m_startZ = startZ;
		}
		
		public void WaitForSeconds(float seconds, Action onFinish)
		{
			StartCoroutine(WaitFor(seconds, onFinish));
		}
		
		private IEnumerator WaitFor(float seconds, Action onFinish)
		{
			yield return new WaitForSeconds(seconds);
			onFinish?.Invoke();
		}

		public void SetShader(string shaderName)
		{
			m_spriteRenderer.material.shader = Shader.Find(shaderName);
		}
		
		private IEnumerator Oscillation()
		{
			while (true)
			{
				yield return null;
				// Each frame moves y by m_direct × deltaTime × 1.1; the sign flips once y passes
				// m_up while rising or m_down while falling, and the flags prevent a repeated flip
				// while y is still beyond a bound.
				if (transform.localPosition.y > m_up && m_isMoveUp)
				{
					m_direct *= -1;
					m_isMoveUp = false;
				}

				if (transform.localPosition.y < m_down && !m_isMoveUp)
				{
					m_direct *= -1;
					m_isMoveUp = true;
				}
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + m_direct * Time.deltaTime * m_oscillationSpeed, transform.localPosition.z);
			}
			// ReSharper disable once IteratorNeverReturns
		}

		private IEnumerator BotOscillation()
		{
			while (true)
			{
				yield return null;
				if (transform.localPosition.x > m_right && m_isMoveRight)
				{
					m_directBot *= -1;
					m_isMoveRight = false;
				}

				if (transform.localPosition.x < m_left && !m_isMoveRight)
				{
					m_directBot *= -1;
					m_isMoveRight = true;
				}
				transform.localPosition = new Vector3(transform.localPosition.x + m_directBot * Time.deltaTime * m_oscillationSpeed, transform.localPosition.y, transform.localPosition.z);
			}
			// ReSharper disable once IteratorNeverReturns
		}

		private IEnumerator InterpolateColor(SpriteRenderer sprite, Color32 start, Color32 destination, float duration, Action onFinish)
		{
			float movingTime = 0;
			// Eased by Sinus; the last step can pass duration, so the exact destination is set
			// after the loop, before onFinish runs.
			while (movingTime <= duration)
			{
				movingTime += Time.deltaTime;
				sprite.color = Color32.Lerp(start, destination, Sinus(movingTime, duration));
				yield return null;
			}

			sprite.color = destination;
			onFinish?.Invoke();
		}
		
		private IEnumerator SinusMove(Transform objTransform, Vector3 start, Vector3 destination, float duration, Action onFinish)
		{
			float movingTime = 0;
			while (movingTime <= duration)
			{
				movingTime += Time.deltaTime;
				objTransform.localPosition = Vector3.Lerp(start, destination, Sinus(movingTime, duration));
				yield return null;
			}

			objTransform.localPosition = destination;
			onFinish?.Invoke();
		}

		public void DeactivateItem()
		{
			IsActive = false;
			IsActiveByBot = false;
			IsActiveByBotCard = false;
			if (m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				m_oscillation = null;
			}
		}

		public void DeactivateBy(bool bot)
		{
			if (bot)
			{
				IsActiveByBot = false;
				IsActiveByBotCard = false;
			}
			else
			{
				IsActive = false;
			}
				
			if (m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				m_oscillation = null;
			}
		}

		private void BombActiva(LevelItem item)
		{
			// Broadcast to every element: the bomb itself and a null item are ignored, all others
			// become unclickable, and matched elements stay where they are.
			if(item == this || item == null)
				return;
			
			IsAvailableForClick = false;
			if (m_isMatchItem)
			{
				return;
			}
			
			if (IsActive && m_oscillation != null)
			{
				StopCoroutine(m_oscillation);
				m_isActive = false;
				m_oscillation = null;
			}

			if (m_move != null)
				StopCoroutine(m_move);
			
			MoveTo(new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, transform.localPosition.z), () =>
			{
				var randomPosition = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel.MinPoint.x, Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel.MaxPoint.x), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel.MinPoint.y, Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel.MaxPoint.y), transform.localPosition.z);
				// Each scattered element raises OnBombDone once when it lands, and only non-bomb
				// elements become clickable again.
				MoveTo(randomPosition, () =>
				{
					Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDone();
					if (m_currentType != ElementType.Bomb)
					{
						IsAvailableForClick = true;
					}
				}, 3f, 1.5f);
			}, 3f, 1.5f);
		}
		
		public void DestroySelf()
		{
			// Removing the handlers before destroying keeps the shared event holder from calling a
			// destroyed object; removing handlers that Combine already removed does nothing.
			UnInitEvent();
			UnityEngine.Object.Destroy(gameObject);
		}

		private void OnDestroy()
		{
		}

		private float Sinus(float time, float duration)
		{
			// Cosine ease-in-out from 0 to 1: time 0 gives 0, half the duration gives 0.5, the
			// full duration gives 1.
			return (Mathf.Cos(time / duration * Mathf.PI - Mathf.PI) + 1) / 2;
		}
		
		public override string ToString()
		{
			return Key.ToString();
		}
	}
}
