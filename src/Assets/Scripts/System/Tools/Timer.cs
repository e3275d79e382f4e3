using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
	/// <summary>
	/// Game-time timer. Init(seconds, onEnd) counts down to zero and then calls onEnd; Init() counts
	/// up without a limit. CurrentTime is the time left, or the time gone when counting up.
	/// </summary>
	public class Timer : MonoBehaviour
	{
		private float m_currentTime;
		private bool m_countDown;
		private bool m_isRunning;
		private Action m_onEnd;
		private List<KeyValuePair<float, Action>> m_optionalActions = new List<KeyValuePair<float, Action>>();

		public Action<float> OnChangeTimEvent;

		public float CurrentTime
		{
			get { return m_currentTime; }
		}

		public void Init(float seconds, Action onEnd)
		{
			m_currentTime = seconds;
			m_onEnd = onEnd;
			m_countDown = true;
			m_isRunning = true;
		}

		public void Init()
		{
			m_currentTime = 0f;
			m_onEnd = null;
			m_countDown = false;
			m_isRunning = true;
		}

		/// <summary>
		/// Calls action once, when secondsLeft are left of the countdown.
		/// </summary>
		public void AddOptionalAction(float secondsLeft, Action action)
		{
			m_optionalActions.Add(new KeyValuePair<float, Action>(secondsLeft, action));
		}

		public void Stop()
		{
			m_isRunning = false;
		}

		public void Resume()
		{
			m_isRunning = true;
		}

		private void Update()
		{
			if (!m_isRunning)
				return;

			if (!m_countDown)
			{
				m_currentTime += Time.deltaTime;
				OnChangeTimEvent?.Invoke(m_currentTime);
				return;
			}

			m_currentTime = Mathf.Max(0f, m_currentTime - Time.deltaTime);
			OnChangeTimEvent?.Invoke(m_currentTime);

			for (int i = m_optionalActions.Count - 1; i >= 0; i--)
			{
				if (m_currentTime <= m_optionalActions[i].Key)
				{
					Action action = m_optionalActions[i].Value;
					m_optionalActions.RemoveAt(i);
					action?.Invoke();
				}
			}

			if (m_currentTime <= 0f)
			{
				m_isRunning = false;
				m_onEnd?.Invoke();
			}
		}
	}
}
