/*
 * Plain data classes for a match-three level definition, with no validation or links between
 * parts. MatchThreeModel groups an id, attributes, tasks, factory settings, integer-keyed fields
 * of cells and a list of Vector2 sizes. Cells hold lists of ElementInCell, which in turn hold
 * CollectingObject entries, and collections start empty unless noted otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.Level
{
	public class MatchThreeModel
	{
		private int m_id;
		private bool _isAnchorGeneratorLevel;

		private Atributes m_atributes = new Atributes();
		private List<Task> m_tasks = new List<Task>();
		private List<FactorySeting> m_factorySetinngs = new List<FactorySeting>();
		/// <summary>
		/// Each integer key maps to its own list of cells; the dictionary starts empty.
		/// </summary>
		private Dictionary<int, List<Cell>> m_fields = new Dictionary<int, List<Cell>>();
		private List<Vector2> m_sizeFields = new List<Vector2>();

		public Atributes Atributes
		{
			get { return m_atributes; }
			set { m_atributes = value; }
		}

		public List<Task> Tasks
		{
			get { return m_tasks; }
			set { m_tasks = value; }
		}

		public List<FactorySeting> FactorySetinngs
		{
			get { return m_factorySetinngs; }
			set { m_factorySetinngs = value; }
		}

		public Dictionary<int, List<Cell>> Fields
		{
			get { return m_fields; }
			set { m_fields = value; }
		}

		public List<Vector2> SizeFields
		{
			get { return m_sizeFields; }
			set { m_sizeFields = value; }
		}

		public int Id
		{
			get { return m_id; }
			set { m_id = value; }
		}
		public bool IsAnchorGenratorLevel
		{
			get
			{
				return _isAnchorGeneratorLevel;
			}
			set
			{
				_isAnchorGeneratorLevel = value;
			}
		}
	}

	public class Cell
	{
		public int row;
		public int col;
		public List<ElementInCell> items = new List<ElementInCell>();
		public bool isFactory;
		public bool isAnchorGetter;
		public string generatorIcon = string.Empty;
		/// <summary>
		/// Unlike ElementInCell.generatorPatern, this list has no initializer and stays null until
		/// assigned.
		/// </summary>
		public List<int> generatorPatern;
		public bool isBalloonGenerator;

	}

	public class Atributes
	{
		public int moves;
		public int score;
		public int AnchorsOnMoment;
		public int BalloonsOnField;
	}

	public class Task
	{
		public int element;
		public int count;
	}

	public class FactorySeting
	{
		public int element;
		public int coeficient;
		public int count;
	}

	public class ElementInCell
	{
		public int elementIndex;
		public List<CollectingObject> collectingObject = new List<CollectingObject>();
		public int addMoveCount;
		/// <summary>
		/// Fixed at two ints, both 0 by default.
		/// </summary>
		public int[] portalConnect = new int[2];
		public string generatorIcon = string.Empty;
		public List<int> generatorPatern = new List<int>();
	}
	public class CollectingObject
	{
		public int objectCollectingIndex;
		public int partCollectingIndex;
		public int objectColumnsCount;
		public int objectRowsCount;
		public int objectRotation;
		/// <summary>
		/// A reference to a Unity scene object, null until assigned.
		/// </summary>
		public GameObject colectingGameObject;
	}
}
