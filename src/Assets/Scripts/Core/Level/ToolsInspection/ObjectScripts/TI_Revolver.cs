/*
 * Serves two revolver variants selected by the serialized m_toolsName, each tracking its own gun,
 * cylinder and bullet keys in GameState. Initialize reads all six keys once. It then either shows
 * the second spot or runs the rotate, timer and goggles chain that starts the revolver animation.
 * Every OnFinishDontDestroy enables the third spot unconditionally.
 */
using UnityEngine;

using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Revolver : BaseInitializeTI
	{
		[SerializeField]
		private GameObject m_revolver_2;
		[SerializeField]
		private GameObject m_revolver_3;
		[SerializeField]
		private Animator m_revolverAnimator;
		[SerializeField]
		private AnimationEventHolder m_animationEvents;
		[SerializeField]
		private string m_toolsName = string.Empty;
		/// <summary>
		/// Gates the isPlayRevolver bool rather than a sound, so the animation is started once per
		/// instance.
		/// </summary>
		private bool m_isPlaySound = true;

		public override void Initialize()
		{
			m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

			bool hasGunGray = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Gray");
			bool hasGunNeal = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Neal");
			bool hasCylinder1 = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Cylinder_1");
			bool hasCylinder2 = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Cylinder_2");
			bool hasBullet1 = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Bullet_1");
			bool hasBullet2 = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Gun_Bullet_2");

			//Grayson
			if (m_toolsName == "TI_Revolver_grayson")
			{
				if (hasGunGray && !hasCylinder2)
				{
					RevolverTrunk_1Click();
				}
				else if (hasGunGray && hasCylinder2 && !hasBullet2)
				{
					RevolverTrunk_2Click();
				}
			}
			//Policman
			if (m_toolsName == "TI_Revolver_policman")
			{
				if (hasGunNeal && !hasCylinder1)
				{
					RevolverTrunk_1Click();
				}
				else if (hasGunNeal && hasCylinder1 && !hasBullet1)
				{
					RevolverTrunk_2Click();
				}
			}
		}

		public void RevolverTrunk_1Click()
		{
			m_revolver_2.SetActive(true);
		}

		public void RevolverTrunk_2Click()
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
							if (m_revolverAnimator == null)
							{
								return;
							}
							if (this.m_isPlaySound)
							{
								this.m_isPlaySound = false;
								this.m_revolverAnimator.SetBool("isPlayRevolver", true);
							}
						});
					});
				});
			});
		}

		private void ActivateLastSpot()
		{
			m_revolver_3.SetActive(true);
		}
	}
}
