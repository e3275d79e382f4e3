/*
 * Drives a multi-stage clock inspection: stored GameState keys decide which animator bools and
 * sounds replay on Initialize, and the click handlers run the same effects through nested
 * callbacks. In the click handlers, rotation (Clock_2Click only), SetTimer(2f), closing the
 * comments panel, SetTimer(0.5f) and the goggles finish animation are chained in that order, each
 * step handed to the one before it as a callback. When the AnimationEventHolder raises
 * OnFinishDontDestroy, ActivateLastSpot reports progress and enables the next spot object. Two
 * flags, shared by Initialize and the click handlers, limit each sound chain to one play per
 * instance.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Clock_2 : BaseInitializeTI
	{
		[SerializeField]
		private GameObject m_clock_2;
		[SerializeField]
		private GameObject m_clock_3;
		[SerializeField]
		private GameObject m_clock_4;
		[SerializeField]
		private Animator m_clockAnimator;
		[SerializeField]
		private AnimationEventHolder m_animationEvents;

		/// <summary>
		/// Cleared the first time the open sound plays, whether from Initialize or Clock_2Click, so
		/// a later replay does not sound again.
		/// </summary>
		private bool isPlaySound = true;
		/// <summary>
		/// Same one-shot rule for the arrows sound chain in Initialize and Clock_3Click.
		/// </summary>
		private bool isPlaySound1 = true;

		public override void Initialize()
		{
			base.Initialize();

			// Each Initialize call adds one more subscription, so ActivateLastSpot runs once per
			// subscription on every finish event.
			m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_2_inspected"))
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					if (this.isPlaySound)
					{
						this.isPlaySound = false;
						ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_open");
					}
					this.m_clockAnimator.SetBool("isOpenClock", true);

				});
			}
			// This check is independent of the one above, so with both keys stored both animations
			// are replayed.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_2_inspected"))
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					if (this.isPlaySound1)
					{
						this.isPlaySound1 = false;
						ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_arrows");
						// Sounds are staggered by nested waits: cache follows arrows by 1.3 and
						// pendant follows cache by 2.6, so pendant lands 3.9 after arrows.
						StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.3f, delegate 
						{ 
							ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_cache");

							StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(2.6f, () =>
							{
								ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_pendant");
							}));
						}));
					}
					this.m_clockAnimator.SetBool("isArrowsMove", true);
				});
			}
		}

		/// <summary>
		/// Reuses the finish-event handler directly, so the click only advances progress when the
		/// key conditions in ActivateLastSpot hold.
		/// </summary>
		public void Clock_1Click()
		{
			this.ActivateLastSpot();
		}

		public void Clock_2Click()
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
							if (m_clockAnimator == null)
							{
								Debug.Log("Clock Animator");
								return;
							}
							if (this.isPlaySound)
							{
								this.isPlaySound = false;
								ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_open");
							}
							this.m_clockAnimator.SetBool("isOpenClock", true);
						});
					});
				});
			});
		}

		public void Clock_3Click()
		{
			this.SetTimer(2f, delegate
			{
				ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
				this.SetTimer(0.5f, delegate
				{
					this.PlayFinishGogglesAnimation(delegate
					{
						if (m_clockAnimator == null)
						{
							Debug.Log("Clock Animator");
							return;
						}
						if (this.isPlaySound1)
						{
							this.isPlaySound1 = false;
							ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_arrows");
							StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.3f, delegate
							{
								ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_cache");

								StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(2.6f, () =>
								{
									ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_pendant");
								}));
							}));
						}
						this.m_clockAnimator.SetBool("isArrowsMove", true);
					});
				});
			});
		}

		private void ActivateLastSpot()
		{
			// The three keys select one case: 1_2 and 2_2 without 3_2 reports TI_Clock_2_2 and
			// shows m_clock_3; all three report TI_Clock_3_2 and show m_clock_4; anything else,
			// such as only 1_2, does nothing.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_1_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_2_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Clock_2_2");
				this.m_clock_3.SetActive(true);
			}
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_1_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Clock_3_2");
				this.m_clock_4.SetActive(true);
			}
		}
	}
}
