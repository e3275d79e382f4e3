/*
 * Refills the match-three grid from spawner cells whenever the global factory event fires. The
 * constructor keeps the level model, the shared cell grid and three callbacks: sprite lookup,
 * sprite offset lookup and item mover. It also subscribes FactoryAction, which UnInitEvents
 * detaches. FactoryAction reuses the item already sitting on the chosen empty cell, places it at
 * the spawner, picks its type and passes a move model to the mover callback. _moveModel and
 * _tempItemToMove are set there and read by GeneratorAction and CreateRainbowObject, so those
 * helpers only work inside a FactoryAction call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using DG.Tweening;
using DOTween = DG.Tweening.DOTween;
using UnityEngine;

using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Random = UnityEngine.Random;



namespace Assets.Scripts.Core.Level.MatchThree
{
	public class MatchThreeFactory
	{
		private LevelModel m_currentLevelModel;
		private MatchThreeCell[,] m_tilesArray;
		private Action<MatchThreeMoveModel> m_itemMove;
		private MatchThreeMoveModel _moveModel;
		private MatchThreeElementType _typeFromGenerator = MatchThreeElementType.M3_None;

		private Func<MatchThreeElementType, Sprite> m_getSprite;
		private Func<MatchThreeElementType, Vector2> m_getOffset;
		private MatchThreeItem _tempItemToMove;

		public MatchThreeFactory(LevelModel levelModel, MatchThreeCell[,] tilesArray, Func<MatchThreeElementType,Sprite> getSprite, Action<MatchThreeMoveModel> itemMove, Func<MatchThreeElementType,Vector2> currentOffset)
		{
			m_currentLevelModel = levelModel;
			m_getSprite = getSprite;
			m_getOffset = currentOffset;
			m_tilesArray = tilesArray;
			m_itemMove = itemMove;
			InitEvents();
		}

		private void InitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnFactoryActionEvent += FactoryAction;
		}

		public void UnInitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnFactoryActionEvent -= FactoryAction;
		}

		/// <summary>
		/// Scans down from the row below the spawner and stops at the first missing or non-empty
		/// cell, so only the unbroken empty run counts. The loop runs through the last row, so the last
		/// row can be a target. Example: spawner row 2, rows 3-5 empty, row 6 filled gives row 5.
		/// </summary>
		private void FactoryAction(MatchThreeCell currentFactory, int needNewAnchor)
		{
			MatchThreeCell tempCell = null;
			for (int i = currentFactory.Row + 1; i < m_currentLevelModel.rowsCount; i++)
			{
				if (m_tilesArray[i, currentFactory.Column] != null && m_tilesArray[i, currentFactory.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
				{
					tempCell = m_tilesArray[i, currentFactory.Column];
				}
				else
				{
					break;
				}
			}
			if (tempCell != null && tempCell.CellModel.CellType == TypeOfCell.Cell_Emty)
			{
				_moveModel = new MatchThreeMoveModel();
				// Marking the cell busy before the move makes a later scan from this spawner stop
				// above it instead of picking the same cell again.
				tempCell.CellModel.CellType = TypeOfCell.Cell_In_Action;
				_tempItemToMove = tempCell.CellModel.ItemOnCell;
				_tempItemToMove.transform.position = currentFactory.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;
				// A random level color, or the fixed code when needNewAnchor is positive; a
				// generator may replace it below.
				_typeFromGenerator = GetCurrentTypeForNewItem(needNewAnchor);
				bool currentType = true;
				
				// The generator pattern applies only while goals remain and needNewAnchor is zero
				// or less; otherwise a generator spawns the type picked above.
				if (!MatchThreeLineModel.IsAllGoalsComplete)
				{
					if(currentFactory.IsGenereator)
					{
						if(needNewAnchor <= 0)
						{
							currentType = GeneratorAction(currentFactory, tempCell);
						}
					}
				}				
				// currentType is true for plain, random and Freak results and false for bombs,
				// rainbows and other generator codes, whose look comes from the overlay child, so
				// the sprite and flag reset below are skipped for them.
				if (currentType)
				{
					_tempItemToMove.m_spriteRenderer.sprite = null;
					_tempItemToMove.m_spriteRenderer.sprite = m_getSprite.Invoke(_typeFromGenerator);
					if (_tempItemToMove.MorphingRenderer != null)
					{
						_tempItemToMove.MorphingRenderer.offset = m_getOffset.Invoke(_typeFromGenerator);
					}
					_tempItemToMove.m_spriteRenderer.sprite = null;
					// A Freak keeps the flags GeneratorAction gave it; every other type here has
					// the reused item's flags replaced by normal chip flags.
					if (_typeFromGenerator != MatchThreeElementType.M3_Freak)
					{
						_tempItemToMove.IsDestroyByNeighbour = false;
						_tempItemToMove.IsCanDestroyNeighbor = true;
						_tempItemToMove.IsDestroyByBomb = true;
						_tempItemToMove.IsMatchable = true;
					}
				}
				_tempItemToMove.IsExist = true;
				_tempItemToMove.CurrentMatchThreeType = _typeFromGenerator;
				// Built from type, row and column: M3_Chip_Red spawned into row 5, column 3 is
				// named M3_Chip_Red_5_3.
				_tempItemToMove.name = _typeFromGenerator + "_" + tempCell.Row + "_" + tempCell.Column;
				_tempItemToMove.FadeOut(0.5f);
				_tempItemToMove.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
				MatchThreeLineModel.SetCurrentItemColor(_tempItemToMove);
				_moveModel.ItemToMove = _tempItemToMove;
				_moveModel.StartSpeed = 2f;
				_moveModel.EndPosition = tempCell.transform.position;
				_moveModel.EndCell = tempCell;
				// StartCell stays null because the item enters from the spawner, not from another
				// grid cell.
				_moveModel.StartCell = null;
				_moveModel.AcellAnalyz = _tempItemToMove.CurrentCell;
				_moveModel.BcellAnalyz = null;
				_moveModel.OneItemMatchCell = _tempItemToMove.CurrentCell;
				_moveModel.StartColumn = currentFactory.Column;
				ApplicationContainer.Instance.EventHolder.OnItemMatchFactory();
				ApplicationContainer.Instance.EventHolder.OnSetIsFalling(true);
				m_itemMove(_moveModel);
			}
		}

		/// <summary>
		/// Level color codes become enum members by name: with LevelColors [1, 3, 4], a roll of 1
		/// gives code 3 and the member defined for it. Random.Range with int bounds excludes the
		/// upper one, so every index is valid, but an empty list still fails on levelColors[0]. A
		/// code with no enum member makes GetName return null and Parse throw.
		/// </summary>
		private MatchThreeElementType GetCurrentTypeForNewItem(int isAnchor)
		{
			MatchThreeElementType typeForInit = MatchThreeElementType.M3_None;
			List<int> levelColors = m_currentLevelModel.ModelForMatchTree.LevelColors;
			if (isAnchor <= 0)
			{
				int rand = Random.Range(0, levelColors.Count());
				string elementName = Enum.GetName(typeof(MatchThreeElementType), levelColors[rand]);
				typeForInit = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), elementName);
			}
			else
			{
				// Any positive isAnchor ignores the level colors and always yields the member for
				// this fixed code.
				int intTypeCurrentColor = 200;
				string elementName = Enum.GetName(typeof(MatchThreeElementType), intTypeCurrentColor);
				typeForInit = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), elementName);
			}
			return typeForInit;
		}
		/// <summary>
		/// Reads the pattern entry at the current increment, then advances it through
		/// Calc_Gener_Incr, so successive spawns walk the pattern in order. The result tells
		/// FactoryAction whether to apply the normal sprite and chip flags: true for plain colors,
		/// random chips and Freak, false for everything else.
		/// </summary>
		private bool GeneratorAction(MatchThreeCell currentFactory, MatchThreeCell tempCell)
		{
			int gIncr = currentFactory.CellModel.GeneratorIncrement;
			int elementCode = currentFactory.CellModel.GeneratorPatern[gIncr];
			currentFactory.Calc_Gener_Incr();
			MatchThreeElementType itemType = MatchThreeElementType.M3_None;
			string elementName = Enum.GetName(typeof(MatchThreeElementType), elementCode);
			itemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), elementName);
			_typeFromGenerator = itemType;
			switch (itemType)
			{
				case MatchThreeElementType.M3_Ramdom_Chip:
						_typeFromGenerator = GetCurrentTypeForNewItem(0);
						return true;
				case MatchThreeElementType.M3_Chip_White:
				case MatchThreeElementType.M3_Chip_Blue:
				case MatchThreeElementType.M3_Chip_Red:
				case MatchThreeElementType.M3_Chip_Green:
				case MatchThreeElementType.M3_Chip_Purple:
				case MatchThreeElementType.M3_Chip_Yellow:
						return true;
				case MatchThreeElementType.M3_Bomb_1:
				case MatchThreeElementType.M3_Bomb_2:
				case MatchThreeElementType.M3_Bomb_3:
				case MatchThreeElementType.M3_Bomb_4:
						CreateBombsObject(itemType, _tempItemToMove);
						_moveModel.BombOnCell = _tempItemToMove.CurrentCell.CellModel.BombOnCell;
						_tempItemToMove.IsDestroyByNeighbour = false;
						return false;
				case MatchThreeElementType.M3_Rainbow:
						CreateRainbowObject(_tempItemToMove);
						return false;
				case MatchThreeElementType.M3_Freak:
						// Freak gets the reverse of the normal flags: neighbours destroy it, it
						// destroys none, and it never matches or carries a color.
						_tempItemToMove.IsDestroyByNeighbour = true;
						_tempItemToMove.IsCanDestroyNeighbor = false;
						_tempItemToMove.IsDestroyByBomb = true;
						_tempItemToMove.IsMatchable = false;
						_tempItemToMove.IsItemColor = MatchItemColor.NONE;
						return true;
				case MatchThreeElementType.M3_ItemAddMove:
						break;
			}
			return false;
		}

        /// <summary>
        /// Loads the idle bomb prefab at BombIdlePath followed by the digit 1 to 4. It parents the
        /// prefab to the item at local z of -4 and unit scale, and makes the item's own sprite
        /// fully transparent so only the overlay shows. Only bomb types set the renderer.
        /// </summary>
        private void CreateBombsObject(MatchThreeElementType tempType, MatchThreeItem tempGo)
        {
            SpriteRenderer tempColorSpriteRenderer = null;
            switch (tempType)
            {
                case MatchThreeElementType.M3_Bomb_1:
                    tempColorSpriteRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 1);
                    break;
                case MatchThreeElementType.M3_Bomb_2:
                    tempColorSpriteRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 2);
                    break;
                case MatchThreeElementType.M3_Bomb_3:
                    tempColorSpriteRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 3);
                    break;
                case MatchThreeElementType.M3_Bomb_4:
                    tempColorSpriteRenderer = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 4);
                    break;
            }
            tempColorSpriteRenderer.transform.parent = tempGo.transform;
            tempGo.m_spriteRenderer.color = new Color(tempGo.m_spriteRenderer.color.r, tempGo.m_spriteRenderer.color.g, tempGo.m_spriteRenderer.color.b, 0f);
            tempColorSpriteRenderer.transform.localPosition = new Vector3(0, 0, -4);
            tempColorSpriteRenderer.transform.localScale = new Vector3(1, 1, 1);
            tempGo.IsItemColor = MatchItemColor.NONE;
            tempGo.CurrentCell.CellModel.BombOnCell = tempColorSpriteRenderer.gameObject;
        }

		/// <summary>
		/// Attaches a rainbow overlay centered on the item at 1.1 times scale, with both renderers
		/// at sorting order 0. It then clears the item's color and records the overlay on the cell
		/// model and the current move model.
		/// </summary>
		private void CreateRainbowObject(MatchThreeItem tempGo)
		{
			ItemRainbow clone = ObjectCreator<ItemRainbow>.Create(ApplicationContainer.Instance.GlobalConst.RainbowIdlePath);
			clone.transform.parent = tempGo.transform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			tempGo.CurrentCell.CellModel.RainbowOnCell = clone.gameObject;
			clone.m_spriteRenderer.sortingOrder = 0;
			clone.CircleIdleAnim.sortingOrder = 0;
			tempGo.IsItemColor = MatchItemColor.NONE;
			_moveModel.RainbowOnCell = clone.gameObject;
		}
	}
}
