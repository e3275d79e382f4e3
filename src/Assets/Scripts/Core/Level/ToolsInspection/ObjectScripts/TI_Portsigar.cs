/*
 * Runs a two-stage cigarette case inspection keyed by TI_Cigarette_1/2_inspected in GameState.
 * Initialize replays the click handler that matches the stored progress. Both handlers chain
 * rotation, SetTimer(2f), closing the comments panel, SetTimer(0.5f) and the goggles finish
 * animation before setting an animator bool. On each OnFinishDontDestroy, ActivateLastSpot reports
 * the finished stage and enables the next cigarette spot.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Portsigar : BaseInitializeTI
	{
		[SerializeField]
		private GameObject m_cigarette_2;
		[SerializeField]
		private GameObject m_cigarette_3;
		[SerializeField]
		private Animator m_portSigarAnimator;
		[SerializeField]
		private AnimationEventHolder m_animationEvents;
		/// <summary>
		/// Defaults to false; the open sound in Cigarette_2Click plays only while it is true, and
		/// the flag is cleared after one play.
		/// </summary>
		private bool m_isPlaySound;

		public override void Initialize()
		{
			m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

			// Key 1 alone replays stage one; keys 1 and 2 replay stage two; without key 1 nothing
			// is replayed.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_2_inspected"))
			{
				this.Cigarette_1Click();
			}
			else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_2_inspected") )
			{
				this.Cigarette_2Click();
			}
		}

		public void Cigarette_1Click()
		{
			ApplicationContainer.Instance.EventHolder.OnRotateTool(this.m_rotateForAnim, delegate
			{
				this.SetTimer(2f, delegate
				{
					ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
					this.SetTimer(0.5f, delegate
					{
						this.PlayFinishGogglesAnimation(delegate
						{
							if (m_portSigarAnimator == null)
							{
								Debug.Log("Portsigar Animator");
								return;
							}
							// Stage one ends on isPlayPortsigar2; stage two sets isPlayPortsigar
							// instead.
							this.m_portSigarAnimator.SetBool("isPlayPortsigar2", true);
						});
					});
				});
			});
		}

		public void Cigarette_2Click()
		{
			ApplicationContainer.Instance.EventHolder.OnRotateTool(this.m_rotateForAnim, delegate
			{
				this.SetTimer(2f, delegate
				{
					ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
					this.SetTimer(0.5f, delegate
					{
						this.PlayFinishGogglesAnimation(delegate
						{
							if (m_portSigarAnimator == null)
							{
								Debug.Log("Portsigar Animator");
								return;
							}
							if (this.m_isPlaySound)
							{
								this.m_isPlaySound = false;
								ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Tabacco_case/cigarcase_open");
							}
							this.m_portSigarAnimator.SetBool("isPlayPortsigar", true);
						});
					});
				});
			});
		}

		private void ActivateLastSpot()
		{
			// The two checks differ only on key 2, so at most one fires: stage one reports
			// TI_Cigarette_1 and shows m_cigarette_2, and stage two reports TI_Cigarette_2 and
			// shows m_cigarette_3.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_1_inspected") && 
				!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Cigarette_1");
				this.m_cigarette_2.SetActive(true);
			}	

			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_1_inspected") && 
				ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Cigarette_2");
				this.m_cigarette_3.SetActive(true);
			}
		}
	}
}
