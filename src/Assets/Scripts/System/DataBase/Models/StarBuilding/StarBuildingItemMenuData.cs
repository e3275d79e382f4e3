/*
 * Carries the values a menu needs to show one star-building item and its upgrade state. It has
 * only an empty constructor and auto-properties, with no checks or logic.
 */
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.StarBuilding {
	public class StarBuildingItemMenuData {

		public StarBuildingItemMenuData () {

		}

		public string LocationName {
			get;
			set;
		}

		public string ItemName {
			get;
			set;
		}

		public string PictureName {
			get;
			set;
		}

		public int ItemIndex {
			get;
			set;
		}

		public int CurrentUpgradeLevel {
			get;
			set;
		}

		public int MaximalUpgradeLevel {
			get;
			set;
		}

		public int UpgradePrice {
			get;
			set;
		}
	}
}
