/*
 * Holds the markup of one match-three level: per-cell grids of cell, item, tile, object and gnome
 * data, the level's colours, move and task limits, and a few counters. Field initializers first
 * size every grid from the GlobalConst row and column counts through the ApplicationContainer
 * singleton, so the singleton must exist even when sizes are passed. The constructor then replaces
 * four of the grids with rowsCount by colsCount arrays, which leaves only the object grid at the
 * GlobalConst size.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.System.DataBase.Models.Level
{
	public class MatchThreeMarckUpModel
	{
		private int[,] m_cellsMarkup = new int[Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
			Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
		private int[,] m_itemsMarkup = new int[Singleton<ApplicationContainer>.Instance.GlobalConst
			.MATCHTHREE_ROWS_COUNT,
			Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
		private string[,] m_tilesOnCellMarkup = new string[Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
			Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];

		/// <summary>
		/// This is an array of lists, so every cell holds null until a list is assigned, and the
		/// constructor does not resize it.
		/// </summary>
		private List<ElementInCell>[,] m_objectsOnCellMarkup = new List<ElementInCell>[Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
			Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
		private ElementInCell[,] m_gnomesMarkup = new ElementInCell[Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
			Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
		/// <summary>
		/// Starts as an empty list; it is null only if the setter assigns null.
		/// </summary>
		private List<int> m_levelColors = new List<int>();
		/// <summary>
		/// -1 is the default for these counts and indices until a setter assigns a value.
		/// </summary>
		private int m_movesCount = -1;
		private int m_taskOneCount = -1;
		private int m_taskTwoCount = -1;
		private int m_taskOneType = -1;
		private int m_taskTwoType = -1;
		private int m_rowsCount = -1;
		private int _columnsCount = -1;
		private int m_levelNumber = -1;
		private int m_anchorsOnMoment = -1;
		private int m_balloonsOnField = -1;
		private bool _isAnchorGenratorLevel;

		/// <summary>
		/// Both sizes default to 0, which gives empty grids; RowsCount and ColumnsCount are
		/// separate fields and are not set from these arguments.
		/// </summary>
		public MatchThreeMarckUpModel(int rowsCount = 0, int colsCount = 0)
		{
			this.m_cellsMarkup = new int[rowsCount, colsCount];
			this.m_itemsMarkup = new int[rowsCount, colsCount];
			this.m_tilesOnCellMarkup = new string[rowsCount, colsCount];
			this.m_gnomesMarkup = new ElementInCell[rowsCount, colsCount];
		}

		/// <summary>
		/// The grid setters replace whole arrays without checking their dimensions against
		/// RowsCount or ColumnsCount.
		/// </summary>
		public int[,] CellsMarkup
		{
			get { return m_cellsMarkup; }
			set { m_cellsMarkup = value; }
		}

		public int LevelNumber
		{
			get { return m_levelNumber; }
			set { m_levelNumber = value; }
		}

		public int[,] ItemsMarkup
		{
			get { return m_itemsMarkup; }
			set { m_itemsMarkup = value; }
		}

		public string[,] TilesOnCellMarkup
		{
			get { return m_tilesOnCellMarkup; }
			set { m_tilesOnCellMarkup = value; }
		}

		public ElementInCell[,] GnomesMarkup
		{
			get { return m_gnomesMarkup; }
			set { m_gnomesMarkup = value; }
		}

		public List<int> LevelColors
		{
			get { return m_levelColors; }
			set { m_levelColors = value; }
		}

		public int MovesCount
		{
			get { return m_movesCount; }
			set { m_movesCount = value; }
		}

		public int TaskOneCount
		{
			get { return m_taskOneCount; }
			set { m_taskOneCount = value; }
		}

		public int TaskTwoCount
		{
			get { return m_taskTwoCount; }
			set { m_taskTwoCount = value; }
		}

		public int TaskOneType
		{
			get { return m_taskOneType; }
			set { m_taskOneType = value; }
		}

		public int TaskTwoType
		{
			get { return m_taskTwoType; }
			set { m_taskTwoType = value; }
		}

		public int AnchorsOnMoment
		{
			get { return m_anchorsOnMoment; }
			set { m_anchorsOnMoment = value; }
		}

		public int RowsCount
		{
			get { return m_rowsCount; }
			set { m_rowsCount = value; }
		}

		public int ColumnsCount
		{
			get { return _columnsCount; }
			set { _columnsCount = value; }
		}

		public List<ElementInCell>[,] ObjectsOnCellMarkup
		{
			get { return m_objectsOnCellMarkup; }
			set { m_objectsOnCellMarkup = value; }
		}

		public bool IsAnchorGeneratorLevel
		{
			get
			{
				return _isAnchorGenratorLevel;
			}
			set
			{
				_isAnchorGenratorLevel = value;
			}
		}
		public int BalloonsOnField
		{
			get
			{
				return m_balloonsOnField;
			}
			set
			{
				m_balloonsOnField = value;
			}
		}
	}
}
