using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.StarBuilding {
	/// <summary>
	/// Definition of one upgradeable building as read from XML; strings default to empty and the
	/// star list to an empty list, never null unless a setter assigns null.
	/// </summary>
	public class StarBuildingModel {

		private string m_itemName = string.Empty;

		private int m_activationChapter;

		/// <summary>
		/// Holds a star cost for each level-up step, so the number of entries bounds how many
		/// upgrades the data describes.
		/// </summary>
		private List<int> m_starsForLevelup = new List<int> ();

		private int m_puzzlesForLevelup;

		private string m_blockerName = string.Empty;

		private string m_deactivateName = string.Empty;

		private string m_locationName = string.Empty;

		private string m_iconName = string.Empty;

		public StarBuildingModel () {

		}

		/// <summary>
		/// Gets or sets the name of the item.
		/// </summary>
		/// <value>The name of the item.</value>
		public string ItemName {
			get {
				return this.m_itemName;
			}
			set {
				this.m_itemName = value;
			}
		}

		/// <summary>
		/// Gets or sets the activation chapter.
		/// </summary>
		/// <value>The activation chapter.</value>
		public int ActivationChapter {
			get {
				return this.m_activationChapter;
			}
			set {
				this.m_activationChapter = value;
			}
		}

		/// <summary>
		/// Gets or sets the stars for level up.
		/// </summary>
		/// <value>The stars for level up.</value>
		public List<int> StarsForLevelUp {
			get {
				return this.m_starsForLevelup;
			}
			// The setter keeps the given list itself, so later changes by the caller show up here
			// too.
			set {
				this.m_starsForLevelup = value;
			}
		}

		/// <summary>
		/// Gets or sets the puzzles for level up.
		/// </summary>
		/// <value>The puzzles for level up.</value>
		public int PuzzlesForLevelUp {
			get {
				return this.m_puzzlesForLevelup;
			}
			set {
				this.m_puzzlesForLevelup = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the blocker.
		/// </summary>
		/// <value>The name of the blocker.</value>
		public string BlockerName {
			get {
				return this.m_blockerName;
			}
			set {
				this.m_blockerName = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the deactivate.
		/// </summary>
		/// <value>The name of the deactivate.</value>
		public string DeactivateName {
			get {
				return this.m_deactivateName;
			}
			set {
				this.m_deactivateName = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the location.
		/// </summary>
		/// <value>The name of the location.</value>
		public string LocationName {
			get {
				return this.m_locationName;
			}
			set {
				this.m_locationName = value;
			}
		}

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		/// <value>The icon name.</value>
		public string IconName {
			get {
				return this.m_iconName;
			}
			set {
				this.m_iconName = value;
			}
		}
	}
}
