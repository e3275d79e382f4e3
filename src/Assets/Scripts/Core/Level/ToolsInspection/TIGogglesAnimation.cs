/*
 * Forwards ScaleTool to ToolScale on the tool at index 0 of the inspection controller's current
 * preset.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.ToolsInspection
{
	public class TIGogglesAnimation : MonoBehaviour
	{
		public void ScaleTool()
		{
			ApplicationContainer.Instance.ToolsInspectionController.ToolInspectionPreset.Tools[0].ToolScale();
		}
	}
}
