using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.StarBuilding {
	public class StarBuildingProgress {
		private Dictionary<string, List<StarBuildingModel>> m_starBuildingModels;

		public StarBuildingProgress () {

			// Building definitions are read from XML once at construction, keyed by a string and
			// holding a list of buildings per key.
			this.m_starBuildingModels = Singleton<Application.ApplicationContainer>.Instance.DataBaseHolder.FileManager.ReadXMLStarBuildingModels (Singleton<Application.ApplicationContainer>.Instance.GlobalConst.NAME_XML_STARBUILDING);
		}

		public Dictionary<string, List<StarBuildingModel>> StarBuildingModels {
			get {
				return this.m_starBuildingModels;
			}
		}

		/// <summary>
		/// Get the item's progress.
		/// </summary>
		/// <returns>The item progress.</returns>
		/// <param name="locationName">Location name.</param>
		/// <param name="itemName">Item name.</param>
		public int GetItemProgress (string locationName, string itemName) {

			// Progress is stored under the key "location_item", e.g. "Harbor_Tower"; names that
			// contain an underscore can produce the same key for different pairs.
			return Singleton<Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue (locationName + "_" + itemName);
		}

		/// <summary>
		/// Save the item's progress.
		/// </summary>
		/// <param name="locationName">Location name.</param>
		/// <param name="itemName">Item name.</param>
		/// <param name="value">Value.</param>
		public void SaveItemProgress (string locationName, string itemName, int value) {

			// Uses the same "location_item" key as GetItemProgress, so both methods must build it
			// identically.
			Singleton<Application.ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState (locationName + "_" + itemName, value);
		}
	}
}
