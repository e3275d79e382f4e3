/*
 * Inspectable tool whose Initialize only runs the base BaseInitializeTI setup.
 */
using UnityEngine;

using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Crossbow : BaseInitializeTI
	{

		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
