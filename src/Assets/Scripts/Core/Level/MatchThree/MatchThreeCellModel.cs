/*
 * Holds the per-cell state of the match-three grid in plain get/set properties with no checks: the
 * item on the cell, the cell state, its tiles, overlay objects such as bomb, rainbow and balloon,
 * and generator settings. The factory reads CellType to find empty cells and switches it to
 * Cell_In_Action while an item falls in. For generator cells it reads GeneratorPatern at
 * GeneratorIncrement. It also stores a created bomb or rainbow object back here.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using TMPro;
using UnityEngine;


namespace Assets.Scripts.Core.Level.MatchThree
{
	public class MatchThreeCellModel
	{
		private MatchThreeItem m_itemOnCell;
		/// <summary>
		/// Starts as Cell_None; only a cell set to Cell_Emty can be chosen by the factory's
		/// downward scan.
		/// </summary>
		private TypeOfCell m_cellType = TypeOfCell.Cell_None;
		/// <summary>
		/// Created in the constructor, so a new model has an empty list, but the setter can still
		/// replace it with null.
		/// </summary>
		private List<MatchThreeTile> m_tilesOnCell;
		private GameObject m_bombOnCell;
		private GameObject m_rainbowOnCell;
		private MatchThreeTile m_anchorGetter;
		private bool m_isFactoryConnect;
		private MatchThreeTile m_iceOnCell;
		private MatchThreeTile m_oreOnCell;
		private TileGnomes m_gnomeOnCell;
		private MatchThreePortal m_portalOnCell;
		/// <summary>
		/// Entries are enum codes, read one per spawn at index GeneratorIncrement; an empty pattern
		/// makes any generator read throw.
		/// </summary>
		private List<int> _generatorPatern = new List<int>();
		private int _generatorIncrement;
		private bool _isBalloonGenerator;
		private GameObject _balloonOnCell;

		public MatchThreeCellModel()
		{
			m_tilesOnCell = new List<MatchThreeTile>();
		}

		public MatchThreeItem ItemOnCell
		{
			get { return m_itemOnCell; }
			set { m_itemOnCell = value; }
		}

		public TypeOfCell CellType
		{
			get { return m_cellType; }
			set { m_cellType = value; }
		}

		public List<MatchThreeTile> TilesOnCell
		{
			get { return m_tilesOnCell; }
			set { m_tilesOnCell = value; }
		}

		public GameObject BombOnCell
		{
			get { return m_bombOnCell; }
			set { m_bombOnCell = value; }
		}

		public GameObject RainbowOnCell
		{
			get { return m_rainbowOnCell; }
			set { m_rainbowOnCell = value; }
		}

		public MatchThreeTile AnchorGetter
		{
			get { return m_anchorGetter; }
			set { m_anchorGetter = value; }
		}

		public bool IsFactoryConnect
		{
			get { return m_isFactoryConnect; }
			set { m_isFactoryConnect = value; }
		}

		public MatchThreeTile IceOnCell
		{
			get { return m_iceOnCell; }
			set { m_iceOnCell = value; }
		}

		public MatchThreeTile OreOnCell
		{
			get { return m_oreOnCell; }
			set { m_oreOnCell = value; }
		}

		public TileGnomes GnomeOnCell
		{
			get { return m_gnomeOnCell; }
			set { m_gnomeOnCell = value; }
		}

		public MatchThreePortal PortalOnCell
		{
			get { return m_portalOnCell; }
			set { m_portalOnCell = value; }
		}

		public List<int> GeneratorPatern
		{
			get { return _generatorPatern; }
			set { _generatorPatern = value; }
		}

		public int GeneratorIncrement
		{
			get { return _generatorIncrement; }
			set { _generatorIncrement = value; }
		}

		public bool IsBalloonGenerator
		{
			get { return _isBalloonGenerator; }
			set { _isBalloonGenerator = value; }
		}

		public GameObject BalloonOnCell
		{
			get { return _balloonOnCell; }
			set { _balloonOnCell = value; }
		}

	}
}
