/*
 * Restores and advances a gramophone inspection in stages keyed by TI_Gramophone_1/2/3_inspected
 * in GameState. Initialize picks at most one of three replay branches by how far those keys go,
 * and each click handler acts only once its own key exists. Click effects pass through
 * OnRotateTool where it is used, then SetTimer(2f), closing the comments panel, SetTimer(0.5f) and
 * the goggles finish animation before touching the animator. Finish events from the
 * AnimationEventHolder go to ActivateLastSpot, which enables the next spot object.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Gramophone : BaseInitializeTI
	{
		[SerializeField]
		private GameObject m_gramophone_2;
		[SerializeField]
		private GameObject m_gramophone_3;
		[SerializeField]
		private GameObject m_gramophone_4;
		[SerializeField]
		private Animator m_gramophoneAnimator;
		[SerializeField]
		private AnimationEventHolder m_animationEvents;

		public override void Initialize()
		{
			base.Initialize();

			m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

			// Every branch needs key 1, so with key 1 missing nothing replays, even if key 2 or
			// key 3 is stored.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected"))
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					if (m_gramophoneAnimator == null)
					{
						Debug.Log("Gramophone Animator");
						return;
					}
					this.m_gramophoneAnimator.SetBool("isBottomOpen", true);
					this.m_gramophone_2.SetActive(true);
				});
			}
			else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_3_inspected"))
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					this.m_gramophoneAnimator.SetBool("isBottomOpen", true);
					ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Gramophone/gramophone_cache");
					// Replays the second stage through its click handler, whose key-2 check passes
					// here, which adds its own rotate and timer chain.
					this.Gramophone_2Click();
				});
			}
			else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_3_inspected"))
			{
				this.PlayFinishGogglesAnimation(delegate
				{
					this.m_gramophoneAnimator.SetBool("isBottomOpen", true);
					this.m_gramophoneAnimator.SetBool("isPlateFly", true);
					// Final stage: after the rotation callback, the last spot object is enabled
					// directly here instead of through ActivateLastSpot.
					ApplicationContainer.Instance.EventHolder.OnRotateTool(this.m_rotateForAnim, delegate
					{
						this.m_gramophoneAnimator.SetBool("isPlateFly", true);
						this.m_gramophone_4.SetActive(true);
					});
				});
			}
		}

		public void Gramophone_1Click()
		{
			// Without key 1 the click does nothing; with it, the bottom opens and the cache sound
			// plays once the chain reaches the animation step.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_1_inspected"))
			{
				this.SetTimer(2f, delegate
				{
					ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
					this.SetTimer(0.5f, delegate
					{
						this.PlayFinishGogglesAnimation(delegate
						{
							if (m_gramophoneAnimator == null)
							{
								Debug.Log("Gramophone Animator");
								return;
							}
							this.m_gramophoneAnimator.SetBool("isBottomOpen", true);
							ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Gramophone/gramophone_cache");
						});
					});
				});
			}
		}

		public void Gramophone_2Click()
		{
			// Among the click handlers, only this one rotates the tool first, before the same
			// timer chain that ends by setting isPlateFly.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected"))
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
								if (m_gramophoneAnimator == null)
								{
									Debug.Log("Gramophone Animator");
									return;
								}
								this.m_gramophoneAnimator.SetBool("isPlateFly", true);
							});
						});
					});
				});
			}
		}

		public void Gramophone_3Click()
		{
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_3_inspected"))
			{
				this.SetTimer(2f, delegate
				{
					ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
					this.SetTimer(0.5f, delegate
					{
						this.PlayFinishGogglesAnimation(delegate
						{
							if (m_gramophoneAnimator == null)
							{
								Debug.Log("Gramophone Animator");
								return;
							}
							// Sets isPlayPlate and plays the needle sound together at the end of
							// the chain.
							this.m_gramophoneAnimator.SetBool("isPlayPlate", true);
							ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Gramophone/gramophone_needle");
						});
					});
				});
			}
		}

		public void Gramophone_4Click()
		{
		}

		private void ActivateLastSpot()
		{
			// Three separate checks: key 1 without key 2 reports TI_Gramophone_1 and shows spot 2;
			// key 2 without key 3 shows spot 3; key 3 shows spot 4. With keys 1 and 2 stored, only
			// the second check fires, and the later checks do not require key 1.
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected"))
			{
				ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Gramophone_1");
				this.m_gramophone_2.SetActive(true);
			}
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_2_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_3_inspected"))
			{
				this.m_gramophone_3.SetActive(true);
			}
			if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gramophone_3_inspected"))
			{
				this.m_gramophone_4.SetActive(true);
			}
		}
	}
}
