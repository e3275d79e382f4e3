/*
 * Runs the same two-stage cigarette case flow as TI_Portsigar, but keyed by
 * TI_Cigarette_RL_1/2_inspected and reporting TI_Cigarette_RL hotspots. Initialize replays the
 * handler that matches stored progress. Each handler runs rotation, SetTimer(2f), closing the
 * comments panel, SetTimer(0.5f) and the goggles finish animation. Here the handlers also enable
 * the next cigarette spot themselves, and ActivateLastSpot enables the same object again when a
 * finish event arrives.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_PortsigarRL : BaseInitializeTI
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
		/// Starts false; while it is false the open sound in Cigarette_2Click is skipped, and one
		/// play clears it.
		/// </summary>
		private bool m_isPlaySound;

		public override void Initialize()
		{
			m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

			// Without RL key 1, neither handler runs.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_2_inspected"))
			{
				this.Cigarette_1Click();
			}
			else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_2_inspected") )
			{
				this.Cigarette_2Click();
			}
		}

		public void Cigarette_1Click()
		{
			ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, delegate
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
							this.m_portSigarAnimator.SetBool("isPlayPortsigar2", true);
							// Shown as soon as the animation step runs, before any finish event.
							this.m_cigarette_2.SetActive(true);
						});
					});
				});
			});
		}

		public void Cigarette_2Click()
		{
			ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, delegate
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
							// Both bools are set, so the animator holds the stage-one bool too
							// even when Initialize jumps straight to stage two.
							this.m_portSigarAnimator.SetBool("isPlayPortsigar2", true);
							this.m_portSigarAnimator.SetBool("isPlayPortsigar", true);
							this.m_cigarette_3.SetActive(true);
						});
					});
				});
			});
		}

		private void ActivateLastSpot()
		{
			// Mutually exclusive on RL key 2: stage one reports TI_Cigarette_RL_1 and shows
			// m_cigarette_2, and stage two reports TI_Cigarette_RL_2 and shows m_cigarette_3.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Cigarette_RL_1");
				this.m_cigarette_2.SetActive(true);
			}	

			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Cigarette_RL_2_inspected") )
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Cigarette_RL_2");
				this.m_cigarette_3.SetActive(true);
			}
		}
	}
}
