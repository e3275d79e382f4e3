/*
 * Runs a three-stage tube inspection keyed by TI_Tubus_1/2/3_inspected. Initialize does one of
 * three things: it shows the second spot, replays the delayed opening chain, or, once key 3
 * exists, plays the goggles finish and the opening directly without the timers. The finish event
 * from the AnimationEventHolder goes to FinishAnim, which reports TI_Tubus_2, hides one part and
 * shows the third spot.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Tubus : BaseInitializeTI
	{
		[SerializeField]
		private GameObject m_tubus_2;
		[SerializeField]
		private GameObject m_tubus_3;
		[SerializeField]
		private Animator m_tubusAnimator;
		[SerializeField]
		private GameObject m_hidePart;
		[SerializeField]
		private AnimationEventHolder m_eventHolder;

		/// <summary>
		/// Shared by Initialize and Tubus_2Click, so the opening sound plays at most once per
		/// instance.
		/// </summary>
		private bool isPlaySound = true;

		public override void Initialize()
		{
			m_eventHolder.OnFinishDontDestroy += FinishAnim;

			bool isTubus1Inspected = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Tubus_1_inspected");
			bool isTubus2Inspected = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Tubus_2_inspected");
			bool isTubus3Inspected = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Tubus_3_inspected");

			if (isTubus1Inspected && !isTubus2Inspected)
			{
				Tubus_1Click();
			}
			else if (isTubus1Inspected && isTubus2Inspected && !isTubus3Inspected)
			{
				Tubus_2Click();
			}
			else if (isTubus3Inspected)
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					if (m_tubusAnimator == null)
					{
						Debug.Log("Tubus Animator");
						return;
					}
					if (this.isPlaySound)
					{
						this.isPlaySound = false;
						ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Sun_Bone/tube_open2");
					}
					this.m_tubusAnimator.SetBool("isPlay", true);
				});
			}
		}

		public void Tubus_1Click()
		{
			this.m_tubus_2.SetActive(true);
		}

		public void Tubus_2Click()
		{
			// No rotation comes first here; the chain starts straight at SetTimer(2f).
			SetTimer(2f, delegate
			{
				ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
				this.SetTimer(0.5f, delegate
				{
					this.PlayFinishGogglesAnimation(delegate
					{
						if (m_tubusAnimator == null)
						{
							Debug.Log("Tubus Animator");
							return;
						}
						if (this.isPlaySound)
						{
							this.isPlaySound = false;
							ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Sun_Bone/tube_open2");
						}
						this.m_tubusAnimator.SetBool("isPlay", true);
					});
				});
			});
		}

		private void FinishAnim()
		{
			// Runs on every finish event with no key check, so each opening animation that raises
			// the event repeats the report.
			ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Tubus_2");
			this.m_hidePart.SetActive(false);
			this.m_tubus_3.SetActive(true);
		}
	}
}
