/*
 * Inspectable tool that adds nothing to the base BaseInitializeTI initialization.
 */
using UnityEngine;

using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Tablet : BaseInitializeTI
	{

		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
