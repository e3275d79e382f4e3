/*
 * Builds a match-three board in a Unity scene from a LevelModel's markup grids. It creates cell,
 * item, tile, gnome and extra element objects and records them in a shared MatchThreeCell array
 * indexed [row, column]. The public steps must run in order. BuildCells fills the array, BuildItem
 * puts items on it, and BuildTile attaches tiles and gnomes that read those items.
 * BuildMatchThreeObjects then adds portals, carton boxes and move pickups, and BoostsAdding turns
 * some randomly colored items into boosts. Steps keep their delegates and lists in fields that
 * later steps reuse, and factories, balloons and item colors are registered in
 * MatchThreeLineModel's static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
	/// <summary>
	/// Every object placed on a cell takes its local position from GetCurrentGoPosition plus a
	/// per-kind offset from GlobalConst, so all layers of one cell line up on the same row/column
	/// mapping.
	/// </summary>
	public class MatchThree_Builder
	{
		/// <summary>
		/// Sprite lookup by element type. The constructor sets it and BuildTile replaces it, so
		/// BuildItem's items use the constructor's delegate while tiles, gnomes, extra objects and
		/// boosts use BuildTile's.
		/// </summary>
		Func<MatchThreeElementType, Sprite> m_getSprite;
		/// <summary>
		/// Maps the generatorIcon string of a cell's first markup object to the sprite shown on
		/// generator cells in CreateCells.
		/// </summary>
		Func<string, Sprite> m_getGeneratorSprite;
		/// <summary>
		/// Returns a sprite list for a cell position, a label ("Field", "Ore", "RaysOfGoodness",
		/// "Slime" or "Darkness"), the element type and the level; set by BuildCells and set again
		/// by BuildTile.
		/// </summary>
		Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> m_getSpriteList;

		/// <summary>
		/// Only CreateMatchThreeObjects reads this model; the other steps use the LevelModel passed
		/// to their own Build method.
		/// </summary>
		LevelModel m_currentLevelModel;
		/// <summary>
		/// Used only during the random-color pass of CreateItems, to reject a color that would
		/// already form a line of three or more.
		/// </summary>
		MatchThreeAnalyzer m_matchThreeAnalyzer;
		/// <summary>
		/// Set by BuildTile and used for every tile and for the gnome prefab.
		/// </summary>
		Func<MatchThreeElementType, GameObject> m_getTilePrefab;
		/// <summary>
		/// Set by BuildItem and used only for M3_Freak and for types whose name contains "Chip";
		/// all other items come from the shared prefab argument.
		/// </summary>
		Func<MatchThreeElementType, GameObject> m_getItemPrefab;
		/// <summary>
		/// CreateMatchThreeObjects writes into this grid, while the other steps write the array
		/// passed to them, so callers must pass the same instance for portals and boxes to find the
		/// cells and items built earlier.
		/// </summary>
		MatchThreeCell[,] m_mainObjectArray;
		/// <summary>
		/// Prefab lookup for the portal, carton box and add-move objects of
		/// CreateMatchThreeObjects.
		/// </summary>
		Func<MatchThreeElementType, GameObject> m_getMatchElementPrefab;
		/// <summary>
		/// Offset lookup applied to an item's MorphingRenderer; set by BuildItem and again by
		/// BuildTile, and used by the random-color pass and by SetSpriteAndMeshSetting.
		/// </summary>
		Func<MatchThreeElementType, Vector2> m_getOffset;
		/// <summary>
		/// Holds -1 until CreateCells runs; then it holds the row count minus the rows whose cells
		/// are all M3_None.
		/// </summary>
		int m_pureRowsCount = -1;
		Vector2 m_currentOffset = default(Vector2);
		/// <summary>
		/// Parent transform for objects made by CreateMatchThreeObjects; the other steps parent to
		/// the object passed to them.
		/// </summary>
		Transform m_goParent;
		/// <summary>
		/// Created in CreateItems and read by BoostsAdding, which dereferences it, so BuildItem
		/// must run before BoostsAdding.
		/// </summary>
		List<MatchThreeCell> m_randomItemsList;

		public MatchThree_Builder(LevelModel levelModel,
			MatchThreeCell[,] mainObjectArray,
			MatchThreeAnalyzer matchThreeAnalyzer,
			GameObject goParent,
			Func<MatchThreeElementType, GameObject> getMatchElementPrefab,
			Func<MatchThreeElementType, Sprite> currentSprite,
            Func<string, Sprite> generatorSprite)
		{
			// Runs before any build step, so MatchThreeLineModel's static collections are prepared
			// before CreateCells and CreateItems add factories, balloons and item colors to them.
			MatchThreeLineModel.InitMatchThreeLineModel();

			m_currentLevelModel = levelModel;
			m_matchThreeAnalyzer = matchThreeAnalyzer;
			m_mainObjectArray = mainObjectArray;
			m_goParent = goParent.transform;
			m_getMatchElementPrefab = getMatchElementPrefab;
			m_getSprite = currentSprite;
			m_getGeneratorSprite = generatorSprite;
		}

		/// <summary>
		/// For example, a level with 9 rows where the top 2 rows are entirely M3_None in the cell
		/// markup reports 7.
		/// </summary>
		public int pureRowsCount
		{
			get
			{
				return m_pureRowsCount;
			}
		}

		public void BuildCells(LevelModel levelModel,
			GameObject goPrefab,
			GameObject goParent,
			MatchThreeCell[,] mainObjectArray,
			Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> currentSprite)
		{
            // Stored before CreateCells because CreateCells calls this delegate once per cell for
            // its "Field" sprites.
            m_getSpriteList = currentSprite;
            CreateCells(levelModel, goPrefab, goParent.transform, mainObjectArray);
		}

		public void BuildItem(LevelModel levelModel,
			Func<MatchThreeElementType, GameObject> currentPrefab,
			GameObject goPrefabOLD,
			GameObject goParent,
			MatchThreeCell[,] mainObjectArray,
			Func<MatchThreeElementType, Vector2> currentOffset)
		{
            // The offset delegate must be stored first, because the random-color pass inside
            // CreateItems calls it for each placed item.
            m_getOffset = currentOffset;
            m_getItemPrefab = currentPrefab;
			CreateItems(levelModel, goPrefabOLD, goParent.transform, mainObjectArray);
		}

		public void BuildTile(LevelModel levelModel,
			Func<MatchThreeElementType, GameObject> currentPrefab,
			GameObject goParent,
			MatchThreeCell[,] mainObjectArray,
			Func<MatchThreeElementType, Sprite> currentSprite,
			Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> currentSpriteList,
			Func<MatchThreeElementType, Vector2> currentOffset)
		{
            // These assignments come before the create calls because both tile and gnome creation
            // read the fields rather than the parameters. Ore, ice, chain, darkness and box tiles
            // dereference the cell's item, so BuildItem must have run first.
            m_getSprite = currentSprite;
            m_getOffset = currentOffset;
            m_getSpriteList = currentSpriteList;
			m_getTilePrefab = currentPrefab;
			CreateTilesModesObjects(levelModel, goParent.transform, mainObjectArray);
			CreateGnomeObjects(levelModel, goParent.transform, mainObjectArray);
		}

		public void BuildMatchThreeObjects()
		{
			// Reads only the constructor's level, grid and parent. Carton boxes dereference the
			// cell's item, so the cell must already hold one.
			CreateMatchThreeObjects();
		}

		void CreateCells(LevelModel levelModel, GameObject go, Transform goParent, MatchThreeCell[,] mainObjectArray)
		{
			// Starts at the full row count and drops by one for each row in which every cell is
			// M3_None.
			int tempPureRowCount = levelModel.rowsCount;

			for (int i = 0; i < levelModel.rowsCount; i++)
			{
				bool isPureLine = true;

				for (int j = 0; j < levelModel.columnsCount; j++)
				{
					// Every grid position gets a cell object, including M3_None positions, so
					// later steps can index any [i, j] without null checks on the cell itself.
					MatchThreeCell tempGo = GameObject.Instantiate(go, goParent).GetComponent<MatchThreeCell>();

					var currentIndex = levelModel.ModelForMatchTree.CellsMarkup[i, j];
					// The markup number is turned into a name and parsed back. Enum.GetName
					// returns null for a value with no MatchThreeElementType member, and
					// Enum.Parse then throws.
					string path = Enum.GetName(typeof(MatchThreeElementType), currentIndex);

					MatchThreeElementType tempType = MatchThreeElementType.M3_None;
					tempType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), path);

					if (tempType != MatchThreeElementType.M3_None)
					{
						isPureLine = false;
					}

					// Cells get their sprites from the sprite-list delegate under the "Field"
					// label, keyed by position and type.
					tempGo.Initialize(m_getSpriteList(new Vector2(i, j), "Field", tempType, levelModel));
					tempGo.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
					tempGo.transform.localPosition = GetCurrentGoPosition(i, j);
					tempGo.name = path + "_" + i + "_" + j;

                    // Only the first object listed on a cell is checked. The cell becomes a
                    // generator when that object has a non-empty generator pattern.
                    if (levelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j] != null
                        && levelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j].Count > 0
                            && levelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j][0].generatorPatern.Count > 0)
                    {
                        tempGo.CellModel.GeneratorPatern = levelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j][0].generatorPatern;
                        tempGo.IsGenereator = true;
                        tempGo.GeneratorObject.SetActive(true);
                        tempGo.GeneratorTarget.sprite = m_getGeneratorSprite(levelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j][0].generatorIcon);
                        // Generator cells sit 0.05 lower on y and one unit lower on z than
                        // ordinary cells.
                        tempGo.transform.localPosition += new Vector3(0, -0.05f, -1f);
                    }

					tempGo.Row = i;
					tempGo.Column = j;
					mainObjectArray[i, j] = tempGo;

					// A markup value of 550 is read as cell type value 3; all other values map to
					// the TypeOfCell member with the same number.
					currentIndex = currentIndex == 550 ? 3 : currentIndex;

					// Looks up the TypeOfCell member with the same numeric value; a value with no
					// such member makes GetName return null and Parse throw.
					mainObjectArray[i, j].CellModel.CellType = (TypeOfCell)Enum.Parse(typeof(TypeOfCell), Enum.GetName(typeof(TypeOfCell), currentIndex));

					if(mainObjectArray[i, j].CellModel.CellType == TypeOfCell.Cell_Factory)
					{
                        // On anchor-generator levels only cells that are generators count as
                        // factories. The continue only skips the registration, because it is the
                        // last statement of the inner loop.
                        if (levelModel.ModelForMatchTree.IsAnchorGeneratorLevel && !mainObjectArray[i, j].IsGenereator)
                        {
                            continue;
                        }
						MatchThreeLineModel.AllFactorysOnField.Add(mainObjectArray[i, j]);
					}
				}

				// A row counts as pure only when none of its cells had a type other than M3_None.
				if (isPureLine)
				{
					tempPureRowCount--;
				}
			}
			m_pureRowsCount = tempPureRowCount;
		}

		void CreateItems(LevelModel levelModel,
			GameObject goItemOLD,
			Transform goParent,
			MatchThreeCell[,] mainObjectArray)
		{
			// Holds the element type numbers the random-color pass may choose from.
			List<int> levelColors = levelModel.ModelForMatchTree.LevelColors;

			for (int i = 0; i < levelModel.rowsCount; i++)
			{
				for (int j = 0; j < levelModel.columnsCount; j++)
				{
					var currentIndex = levelModel.ModelForMatchTree.ItemsMarkup[i, j];

					// Cells marked 100 get their item in the random-color pass below. Cells marked
					// 207 get no item from this method.
					if (currentIndex == 100 || currentIndex == 207)
					{
						continue;
					}

					// Absent cells (off the field) get no item and stay Cell_Absent.
					if (mainObjectArray[i, j].CellModel.CellType != TypeOfCell.Cell_Absent)
					{
						MatchThreeElementType elementType = MatchThreeElementType.M3_None;
						string path = Enum.GetName(typeof(MatchThreeElementType), currentIndex);

						elementType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), path);

                        MatchThreeItem item = null;

                        // Freak items and types whose name contains "Chip" use the per-type
                        // prefab; every other fixed item uses the shared prefab.
                        if (elementType == MatchThreeElementType.M3_Freak
                            || elementType.ToString().Contains("Chip"))
                        {
                            item = GameObject.Instantiate(m_getItemPrefab(elementType), goParent).GetComponent<MatchThreeItem>();
                        }
                        else
                        {
                            item = GameObject.Instantiate(goItemOLD, goParent).GetComponent<MatchThreeItem>();
                        }
						
						// This uses the sprite delegate from the constructor, since BuildTile has
						// not yet replaced it.
						item.Initialize(m_getSprite(elementType));
                        SetSpriteAndMeshSetting(item, elementType);
						item.CurrentMatchThreeType = elementType;
						item.name = path + "_" + i + "_" + j;
						item.CurrentCell = mainObjectArray[i, j];

						mainObjectArray[i, j].CellModel.ItemOnCell = item;
                        // Items are scaled by the global item scale and positioned at the cell
                        // plus a global correction, so every item lines up the same way on its
                        // cell.
                        item.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
						item.transform.localPosition = GetCurrentGoPosition(i, j)
							+ Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;

						// Rainbow and bomb items get an overlay object. The bomb test relies on
						// M3_Bomb_1 to M3_Bomb_4 lying in one contiguous range of the enum.
						if (elementType == MatchThreeElementType.M3_Rainbow)
						{
							CreateRainbowObject(item);
						}
						else if (elementType >= MatchThreeElementType.M3_Bomb_1
							&& elementType <= MatchThreeElementType.M3_Bomb_4)
						{
							CreateBombsObject(elementType, item);
						}

						// This overwrites the type CreateCells set. Markup 4 makes the cell
						// Cell_Emty unless it is a factory, which keeps Cell_Factory. Any other
						// item value makes it Cell_Full.
						if (currentIndex != 4)
						{
							mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Full;
						}
						else if (currentIndex == 4 && mainObjectArray[i, j].CellModel.CellType != TypeOfCell.Cell_Factory)
						{
							mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Emty;
						}

						// Color registration comes after the type and current cell are set on the
						// item.
						MatchThreeLineModel.SetCurrentItemColor(item);

						// Only values above 200 whose type name contains "Balloon" are set up and
						// registered as balloons. The renderer offset of -1, -1 is set before
						// CreateBalloonsObject runs.
						if (currentIndex > 200)
						{
							if (item.CurrentMatchThreeType.ToString().Contains("Balloon"))
							{
								item.MorphingRenderer.offset = new Vector2(-1f, -1f);

								MatchThreeLineModel.CreateBalloonsObject(item.CurrentMatchThreeType, item);
								MatchThreeLineModel.AddToAllBalloonsOnField(item);
							}
						}

						// Every fixed item starts as diagonal-movable; tiles added by BuildTile
						// may change this later.
						item.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
					}
				}
			}

			// Recreated on every call, so a second BuildItem discards the cells remembered
			// earlier.
			m_randomItemsList = new List<MatchThreeCell>();

			for (int i = 1; i < levelModel.rowsCount; i++)
			{
				for (int j = 0; j < levelModel.columnsCount; j++)
				{
					var currentIndex = levelModel.ModelForMatchTree.ItemsMarkup[i, j];

					if (currentIndex == 100)
					{
						// Cells are remembered for BoostsAdding only when the player has selected
						// boosts; otherwise the list stays empty and BoostsAdding returns at once.
						if (Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts != null
							&& Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts.Count > 0)
						{
							m_randomItemsList.Add(mainObjectArray[i, j]);
						}

						MatchThreeItem tempGo = GameObject.Instantiate(goItemOLD, goParent).GetComponent<MatchThreeItem>();

						MatchThreeElementType tempType = MatchThreeElementType.M3_None;
						// The int overload of Random.Range excludes its upper bound, so with 4
						// level colors the index is 0 to 3.
						int randomColor = UnityEngine.Random.Range(0, levelColors.Count());

						// levelColors holds element type numbers, so the chosen entry is parsed
						// into a MatchThreeElementType the same way as markup values.
						string path = Enum.GetName(typeof(MatchThreeElementType), levelColors[randomColor]);
						tempType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), path);

						tempGo.Initialize(m_getSprite(tempType));
						if (tempGo.MorphingRenderer != null)
						{
                            tempGo.MorphingRenderer.offset = m_getOffset(tempType);
						}
						// The sprite renderer's sprite is cleared after Initialize, as
						// SetSpriteAndMeshSetting also does for other items.
						tempGo.m_spriteRenderer.sprite = null;
                        tempGo.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
						tempGo.transform.localPosition = GetCurrentGoPosition(i, j)
							+ Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;

						// The piece is placed in the grid before the match check so the analyzer
						// sees it; on a match the color is rolled again and the loop repeats.
						// Earlier rows and columns are already set, so only matches with pieces
						// placed before it can trigger this. Each color index is tried at most once;
						// if every one of them matches, the last one rolled is kept.
						List<int> triedColors = new List<int>();
						do
						{
							tempGo.CurrentMatchThreeType = tempType;
							tempGo.CurrentCell = mainObjectArray[i, j];
							MatchThreeLineModel.SetCurrentItemColor(tempGo);
							tempGo.name = path + "_" + i + "_" + j;

							mainObjectArray[i, j].CellModel.ItemOnCell = tempGo;
							mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Full;

							// The analyzer checks the new piece against the grid as built so far;
							// three or more matched cells count as a line.
							List<MatchThreeCell> allMatches = m_matchThreeAnalyzer.GetAllMatches(mainObjectArray[i, j], mainObjectArray, false);
							if (allMatches.Count >= 3)
							{
								// Example with 3 colors: roll 1 matches, so tried is {1} and the
								// next roll is 0 or 2. If 0 matches, tried is {1, 0} and 2
								// follows. If 2 also matches, tried reaches 3 and the loop keeps
								// 2.
								triedColors.Add(randomColor);
								if (triedColors.Count >= levelColors.Count())
								{
									break;
								}
								do
								{
									// Ends because at least one index is still untried, given the
									// count check just above.
									randomColor = UnityEngine.Random.Range(0, levelColors.Count());
								} while (triedColors.Contains(randomColor));
								path = Enum.GetName(typeof(MatchThreeElementType), levelColors[randomColor]);
								tempType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), path);

								// Retries change the sprite on the existing object instead of
								// calling Initialize again.
								tempGo.ChangeSprite(m_getSprite(tempType));
								if (tempGo.MorphingRenderer != null)
								{
                                    tempGo.MorphingRenderer.offset = m_getOffset(tempType);
								}
								tempGo.m_spriteRenderer.sprite = null;
							}
							else
							{
								break;
							}
						} while (true);
						// Set once after the color is final, whichever way the loop ended.
						tempGo.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
					}
				}
			}
		}

		/// <summary>
		/// Each cell's tile markup is a string of element numbers separated by ':', so one cell can
		/// carry several tiles, created in the order listed.
		/// </summary>
		void CreateTilesModesObjects(LevelModel levelModel,
			Transform goParent,
			MatchThreeCell[,] mainObjectArray)
		{
            for (int i = 0; i < levelModel.rowsCount; i++)
            {
                for (int j = 0; j < levelModel.columnsCount; j++)
                {
                    if (levelModel.ModelForMatchTree.TilesOnCellMarkup[i, j] != null)
                    {
                        // Empty pieces, such as those from a leading, trailing or doubled ':', are
                        // skipped below.
                        var parts = levelModel.ModelForMatchTree.TilesOnCellMarkup[i, j].Split(':');

                        foreach (var part in parts)
                        {
                            if (string.IsNullOrEmpty(part))
                            {
                                continue;
                            }

                            // Whitespace and line breaks around each number are trimmed before
                            // parsing.
                            var trimArray = new char[] { '\n', '\r', '\t', ' ' };
                                                        
                            var trimmedPart = part.Trim(trimArray);
                            // A piece that is not an integer makes int.Parse throw, which stops
                            // the whole board build.
                            int currentIndex = int.Parse(trimmedPart);
                            string path = Enum.GetName(typeof(MatchThreeElementType), currentIndex);
                            MatchThreeElementType tempType = MatchThreeElementType.M3_None;
                            tempType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), path);

                            // M3_Emty_Tile entries create nothing.
                            if (tempType != MatchThreeElementType.M3_Emty_Tile)
                            {
                                // A balloon generator creates no tile object. It flags the cell,
                                // registers it, and skips the type assignment at the end of the
                                // loop.
                                if (tempType == MatchThreeElementType.M3_Balloon_Generator)
                                {
                                    mainObjectArray[i, j].CellModel.IsBalloonGenerator = true;

                                    MatchThreeLineModel.AllBalloonsFactoryOnField.Add(mainObjectArray[i, j]);
                                    continue;
                                }

                                // The tile is instantiated, named, scaled and bound to its cell
                                // before the per-type setup below.
                                MatchThreeTile tempGo = GameObject.Instantiate(m_getTilePrefab(tempType), goParent).GetComponent<MatchThreeTile>();
                                tempGo.name = path + "_" + i + "_" + j;
                                tempGo.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_TILE_SCALE;
                                tempGo.CurrentCell = mainObjectArray[i, j];

                                // An anchor getter goes into AnchorGetter instead of TilesOnCell.
                                // It also gets an extra object from AnchorGetterPath under the
                                // cell, moved 1.232 down.
                                if (tempType == MatchThreeElementType.M3_Anchor_Getter)
                                {
                                    mainObjectArray[i, j].CellModel.AnchorGetter = tempGo;

                                    GameObject anchor = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.AnchorGetterPath, mainObjectArray[i, j].transform);
                                    anchor.transform.localPosition += new Vector3(0, -1.232f, 0);
                                }
                                else
                                {
                                    mainObjectArray[i, j].CellModel.TilesOnCell.Add(tempGo);
                                }

                                // Tile types without a case here keep the prefab's own position
                                // and are never initialized, but are still named, scaled and
                                // stored on the cell.
                                switch (tempType)
                                {
                                    case MatchThreeElementType.M3_Rock_Ore_1:
                                    case MatchThreeElementType.M3_Rock_Ore_2:
                                    case MatchThreeElementType.M3_Rock_Ore_3:

                                        (tempGo as TileOre).Initialize(m_getSpriteList(new Vector2(i, j), "Ore", tempType, levelModel), m_getSprite(tempType), true, true);
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        tempGo.transform.parent = mainObjectArray[i, j].CellModel.ItemOnCell.transform;
                                        mainObjectArray[i, j].CellModel.OreOnCell = tempGo;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Ore;
                                        break;

                                    case MatchThreeElementType.M3_Ice_1:

                                        // Ice is parented to the item and stored in IceOnCell. It
                                        // sets IceLevel 1 here and 2 for M3_Ice_2, and stops bombs
                                        // from destroying the item.
                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        tempGo.transform.parent = mainObjectArray[i, j].CellModel.ItemOnCell.transform;
                                        mainObjectArray[i, j].CellModel.IceOnCell = tempGo;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IceLevel = 1;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IsDestroyByBomb = false;

                                        break;

                                    case MatchThreeElementType.M3_Ice_2:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        tempGo.transform.parent = mainObjectArray[i, j].CellModel.ItemOnCell.transform;
                                        mainObjectArray[i, j].CellModel.IceOnCell = tempGo;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IceLevel = 2;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IsDestroyByBomb = false;
                                        break;

                                    case MatchThreeElementType.M3_Chain_1:

                                        // Chains keep the item visible but held, stop neighbour
                                        // matches from destroying it, and make the cell
                                        // Cell_Virtual_Hold_Matching; M3_Chain_2 does the same.
                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Visible;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IsDestroyByNeighbour = false;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        break;

                                    case MatchThreeElementType.M3_Chain_2:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Visible;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.IsDestroyByNeighbour = false;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        break;

                                    case MatchThreeElementType.M3_Grass_1:

                                        // Grass is drawn under the item and works on cells without
                                        // an item; only an existing item is made diagonal-movable.
                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                        if (mainObjectArray[i, j].CellModel.ItemOnCell != null)
                                        {
                                            mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        }
                                        break;

                                    case MatchThreeElementType.M3_Grass_2:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                                        if (mainObjectArray[i, j].CellModel.ItemOnCell != null)
                                        {
                                            mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        }
                                        break;

                                    case MatchThreeElementType.M3_Grass_3:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                                        if (mainObjectArray[i, j].CellModel.ItemOnCell != null)
                                        {
                                            mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        }
                                        break;

                                    case MatchThreeElementType.M3_Clouds:

                                        (tempGo as TileClouds).Initialize(m_getSpriteList(new Vector2(i, j), "RaysOfGoodness", tempType, levelModel));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
                                        if (mainObjectArray[i, j].CellModel.ItemOnCell != null)
                                        {
                                            mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        }
                                        break;

                                    case MatchThreeElementType.M3_Slim:

                                        (tempGo as TileSlime).Initialize(m_getSpriteList(new Vector2(i, j), "Slime", tempType, levelModel));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_SLIME_POS;
                                        if (mainObjectArray[i, j].CellModel.ItemOnCell != null)
                                        {
                                            mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                        }
                                        break;

                                    case MatchThreeElementType.M3_Darkness:

                                        (tempGo as TileDarkness).Initialize(m_getSpriteList(new Vector2(i, j), "Darkness", tempType, levelModel));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER2;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold;
                                        break;

                                    case MatchThreeElementType.M3_Box_1:

                                        // Each box level hides the item and makes the cell
                                        // Cell_Virtual_Hold_Matching; all four cases differ only
                                        // in the sprite they load.
                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                        break;

                                    case MatchThreeElementType.M3_Box_2:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                        break;

                                    case MatchThreeElementType.M3_Box_3:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                        break;

                                    case MatchThreeElementType.M3_Box_4:

                                        tempGo.Initialize(m_getSprite(tempType));
                                        tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                        mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                        mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                        break;
                                }
                                // Balloon generators never reach this line, because their branch
                                // continues earlier.
                                tempGo.CurrentMatchThreeType = tempType;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first creates one gnome tile per anchor cell. The second
        /// attaches every cell marked with a gnome's collecting index to that gnome.
        /// </summary>
        void CreateGnomeObjects(LevelModel levelModel, 
            Transform goParent,
            MatchThreeCell[,] mainObjectArray)
        {
            List<TileGnomes> partList = new List<TileGnomes>();

            // CREATE
            for (int i = 0; i < levelModel.rowsCount; i++)
            {
                for (int j = 0; j < levelModel.columnsCount; j++)
                {
                    var partListOnCell = levelModel.ModelForMatchTree.GnomesMarkup[i, j];

                    // A tile is created only where the first collecting object has a positive row
                    // count; the other cells of the same gnome are linked in the filling pass.
                    if (partListOnCell != null
                        && partListOnCell.collectingObject.Count > 0
                        && partListOnCell.collectingObject[0].objectRowsCount > 0)
                    {
                        TileGnomes tempGo = GameObject.Instantiate(m_getTilePrefab(MatchThreeElementType.M3_Gnome), goParent).GetComponent<TileGnomes>();
                        partList.Add(tempGo);

                        tempGo.CurrentCell = mainObjectArray[i, j];
                        tempGo.Initialize(m_getSprite(MatchThreeElementType.M3_Gnome));
                        tempGo.PartList = new List<MatchThreeCell>();

                        // The collecting index becomes GnomeNumber, which the filling pass uses to
                        // sort and index the gnomes.
                        tempGo.GnomeNumber = partListOnCell.collectingObject[0].objectCollectingIndex;
                        tempGo.name = "Gnome_" + tempGo.GnomeNumber;

                        // The corrections centre the tile over its block of cells at 0.95 units
                        // per cell. Example: 2 columns by 3 rows gives x = 0.95 × 0.5 = 0.475 and
                        // y = -0.95 × 1 = -0.95, and at rotation 0 the scale is (0.5, 0.75, 1).
                        float xCorrectionValue = 0.95f * ((partListOnCell.collectingObject[0].objectColumnsCount - 1f) / 2f);
                        float yCorrectionValue = 0.95f * ((partListOnCell.collectingObject[0].objectRowsCount - 1f) / 2f) * -1f;

                        // Only rotations 0, 90 and -90 set position and scale; any other value
                        // keeps the prefab's position and scale but still applies the rotation
                        // below.
                        if (partListOnCell.collectingObject[0].objectRotation == 0)
                        {
                            tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + new Vector3(xCorrectionValue, yCorrectionValue, -0.5f);
                            tempGo.transform.localScale = new Vector3(partListOnCell.collectingObject[0].objectColumnsCount * 0.25f,
                                partListOnCell.collectingObject[0].objectRowsCount * 0.25f, 1f);
                        }
                        else if (partListOnCell.collectingObject[0].objectRotation == 90)
                        {
                            // At 90 degrees the y correction is raised by 0.95 × (rows - 1), for
                            // example 1.9 for 3 rows, and the x and y scale factors are swapped.
                            tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + new Vector3(xCorrectionValue, yCorrectionValue
                                                                        + (0.95f * (partListOnCell.collectingObject[0].objectRowsCount - 1f)),
                                                                        -0.5f);
                            tempGo.transform.localScale = new Vector3(partListOnCell.collectingObject[0].objectRowsCount * 0.25f,
                                partListOnCell.collectingObject[0].objectColumnsCount * 0.25f, 1f);
                        }
                        else if (partListOnCell.collectingObject[0].objectRotation == -90)
                        {
                            tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + new Vector3(xCorrectionValue
                                                                        - ((0.95f * partListOnCell.collectingObject[0].objectColumnsCount - 1f)), yCorrectionValue, -0.5f);
                            tempGo.transform.localScale = new Vector3(partListOnCell.collectingObject[0].objectRowsCount * 0.25f,
                                partListOnCell.collectingObject[0].objectColumnsCount * 0.25f, 1f);
                        }

                        // The rotation is applied for every gnome, after position and scale.
                        tempGo.transform.eulerAngles = new Vector3(0, 0, partListOnCell.collectingObject[0].objectRotation);

                        mainObjectArray[i, j].CellModel.TilesOnCell.Add(tempGo);
                        tempGo.CurrentMatchThreeType = MatchThreeElementType.M3_Gnome;
                    }
                }
            }
            // EDN CREATE

            // FILLING
            List<TileGnomes> sortedPartList = partList.OrderBy(t => t.GnomeNumber).ToList();
            // Gnome numbers index the sorted list as number - 1, so the numbers must run from 1 to
            // the gnome count without gaps. Example: with gnomes 1 and 2, a cell marked 2 goes to
            // sortedPartList[1].
            if (partList.Count > 0)
            {
                for (int i = 0; i < levelModel.rowsCount; i++)
                {
                    for (int j = 0; j < levelModel.columnsCount; j++)
                    {
                        var partListOnCell = levelModel.ModelForMatchTree.GnomesMarkup[i, j];

                        if (partListOnCell != null
                            && partListOnCell.collectingObject.Count > 0
                            && partListOnCell.collectingObject[0].objectCollectingIndex > 0)
                        {
                            if (sortedPartList[partListOnCell.collectingObject[0].objectCollectingIndex - 1].PartList == null)
                            {
                                sortedPartList[partListOnCell.collectingObject[0].objectCollectingIndex - 1].PartList = new List<MatchThreeCell>();
                            }

                            // Every cell with a positive index joins the gnome's part list and
                            // points back to it, including the anchor cell itself.
                            sortedPartList[partListOnCell.collectingObject[0].objectCollectingIndex - 1].PartList.Add(mainObjectArray[i, j]);
                            mainObjectArray[i, j].CellModel.GnomeOnCell = sortedPartList[partListOnCell.collectingObject[0].objectCollectingIndex - 1];
                        }
                    }
                }
            }
            // END FILLING
        }

        void CreateMatchThreeObjects()
        {
            for (int i = 0; i < m_currentLevelModel.rowsCount; i++)
            {
                for (int j = 0; j < m_currentLevelModel.columnsCount; j++)
                {
                    if (m_currentLevelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j] != null
                        && m_currentLevelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j].Count() > 0)
                    {
                        foreach (var trueObject in m_currentLevelModel.ModelForMatchTree.ObjectsOnCellMarkup[i, j])
                        {
                            // Entries with elementIndex 550 produce no object here.
                            if (trueObject.elementIndex == 550)
                            {
                                continue;
                            }

                            MatchThreeElementType tempType = MatchThreeElementType.M3_None;

                            // Enum.Parse accepts the number as a string and returns that value
                            // even when no member is defined for it.
                            tempType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), trueObject.elementIndex.ToString());

                            if (tempType != MatchThreeElementType.M3_Emty_Tile)
                            {
                                MatchThreeElement tempGo = GameObject.Instantiate(m_getMatchElementPrefab(tempType), m_goParent).GetComponent<MatchThreeElement>();
                                tempGo.name = tempType + "_" + i + "_" + j;
                                tempGo.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
                                tempGo.CurrentCell = m_mainObjectArray[i, j];
                                tempGo.CurrentMatchThreeType = tempType;
                                string path = tempType.ToString();

                                // The branch is picked by substrings of the type name, so any type
                                // whose name contains one of these prefixes is handled that way.
                                if (path.Contains("M3_Portal_"))
                                {
                                    tempGo.Initialize(m_getSprite(tempType));
                                    tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_PORTAL_POS;
                                    tempGo.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_PORTAL_OBJECT_SCALE;
                                    m_mainObjectArray[i, j].CellModel.PortalOnCell = tempGo as MatchThreePortal;
                                    // The partner cell is read at row portalConnect[0] + 1 and
                                    // column portalConnect[1]; an index outside the grid throws
                                    // IndexOutOfRangeException.
                                    m_mainObjectArray[i, j].CellModel.PortalOnCell.AnotherSide = m_mainObjectArray[trueObject.portalConnect[0] + 1, trueObject.portalConnect[1]];
                                    m_mainObjectArray[i, j].CellModel.TilesOnCell.Add(tempGo as MatchThreeTile);

                                    // An entry portal gets the enter-idle effect as a child and
                                    // moves 0.25 down; an exit portal gets the exit-idle effect
                                    // and moves 0.25 up.
                                    if (tempType == MatchThreeElementType.M3_Portal_IN) // VFX creation
                                    {
                                        GameObject tempOsound = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.PortalEnterIdlePath, tempGo.transform);
                                        tempGo.transform.localPosition += new Vector3(0, -0.25f, 0);
                                    }
                                    else if (tempType == MatchThreeElementType.M3_Portal_OUT) // VFX creation
                                    {
                                        GameObject tempOsound = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.PortalExitIdlePath, tempGo.transform);
                                        tempGo.transform.localPosition += new Vector3(0, 0.25f, 0);
                                    }
                                }
                                else if (path.Contains("M3_Carton_Box_"))
                                {
                                    // A carton box needs an item on the cell. It hides that item
                                    // unless it is M3_Emty_Item and holds the cell as
                                    // Cell_Virtual_Hold_Matching.
                                    tempGo.Initialize(m_getSprite(tempType));
                                    tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
                                    m_mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    m_mainObjectArray[i, j].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;

                                    if (m_mainObjectArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Emty_Item)
                                    {
                                        m_mainObjectArray[i, j].CellModel.ItemOnCell.gameObject.SetActive(false);
                                    }
                                    m_mainObjectArray[i, j].CellModel.TilesOnCell.Add(tempGo as MatchThreeTile);
                                }
                                else if (path.Contains("M3_ItemAddMove"))
                                {
                                    // The add-move object itself becomes the cell's item. It makes
                                    // the cell Cell_Full and shows addMoveCount as its text.
                                    tempGo.Initialize(m_getSprite(tempType));
                                    tempGo.transform.localPosition = GetCurrentGoPosition(i, j) + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;
                                    m_mainObjectArray[i, j].CellModel.ItemOnCell = tempGo as MatchThreeItem;
                                    m_mainObjectArray[i, j].CellModel.CellType = TypeOfCell.Cell_Full;
                                    (tempGo as MatchThreeItem).ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    (tempGo as ItemAddMove).SetAddMoveText(trueObject.addMoveCount);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void BoostsAdding()
        {
            // Also the path when no boosts were selected, since CreateItems only fills the list in
            // that case.
            if (m_randomItemsList.Count == 0)
            {
                return;
            }

            List<MatchThreeCell> placeForBoosts = new List<MatchThreeCell>();

            // Cells carrying any tile with priority 200 or more are excluded from boost placement;
            // the flag is reset for each cell.
            bool canPut = true;

            foreach (var tempItem in m_randomItemsList)
            {
                if (tempItem.CellModel.TilesOnCell.Count() > 0)
                {
                    foreach (var tempTile in tempItem.CellModel.TilesOnCell)
                    {
                        if (tempTile.Priority >= 200)
                        {
                            canPut = false;
                            break;
                        }
                    }
                }

                if (canPut)
                {
                    placeForBoosts.Add(tempItem);
                }
                
                canPut = true;
            }
      
            // Each chosen entry is set to null after use, and ChoicePlaceForBoost skips nulls, so
            // later boosts land on different cells.
            foreach (var tempBoost in Singleton<ApplicationContainer>.Instance.ApplicationController.SelectedBoosts)
            {
                int[] allBoostPlaces = null;

                switch (tempBoost)
                {
                    // DoubleRocket places nothing in this method.
                    case BoosterType.DoubleRocket:
                        break;

                    case BoosterType.DoubleBomb:

                        // Two distinct cells each become M3_Bomb_2. The overlay is created before
                        // the type changes, and the item's offset is then reset with M3_None.
                        allBoostPlaces = ChoicePlaceForBoost(placeForBoosts, 2);
                        for (int i = 0; i < 2; i++)
                        {
                            CreateBombsObject(MatchThreeElementType.M3_Bomb_2, placeForBoosts[allBoostPlaces[i]].CellModel.ItemOnCell);
                            placeForBoosts[allBoostPlaces[i]].CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Bomb_2;
                            SetSpriteAndMeshSetting(placeForBoosts[allBoostPlaces[i]].CellModel.ItemOnCell, MatchThreeElementType.M3_None);

                            placeForBoosts[allBoostPlaces[i]] = null;
                        }
                        break;

                    case BoosterType.Rainbow:

                        allBoostPlaces = ChoicePlaceForBoost(placeForBoosts, 1);
                        CreateRainbowObject(placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell);
                        placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Rainbow;
                        SetSpriteAndMeshSetting(placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell, MatchThreeElementType.M3_None);

                        placeForBoosts[allBoostPlaces[0]] = null;

                        break;

                    case BoosterType.RainbowAndDynamite:

                        allBoostPlaces = ChoicePlaceForBoost(placeForBoosts, 2);
                        // Index 1 becomes the rainbow and index 0 the M3_Bomb_3; both entries are
                        // then reset and set to null.
                        CreateRainbowObject(placeForBoosts[allBoostPlaces[1]].CellModel.ItemOnCell);
                        placeForBoosts[allBoostPlaces[1]].CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Rainbow;
                        SetSpriteAndMeshSetting(placeForBoosts[allBoostPlaces[1]].CellModel.ItemOnCell, MatchThreeElementType.M3_None);

                        CreateBombsObject(MatchThreeElementType.M3_Bomb_3, placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell);
                        placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_Bomb_3;
                        SetSpriteAndMeshSetting(placeForBoosts[allBoostPlaces[0]].CellModel.ItemOnCell, MatchThreeElementType.M3_None);


                        for (int i = 0; i < 2; i++)
                        {
                            SetSpriteAndMeshSetting(placeForBoosts[allBoostPlaces[i]].CellModel.ItemOnCell, MatchThreeElementType.M3_None);
                            placeForBoosts[allBoostPlaces[i]] = null;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Returns placeCount distinct random indexes into non-null entries. It spins forever when
        /// fewer free cells remain than asked for. Unfilled slots of the result array hold -1.
        /// </summary>
        int[] ChoicePlaceForBoost(List<MatchThreeCell> placeForBoosts, int placeCount)
        {
            // Works on a copy, so nulls written during the draw stay out of the caller's list; the
            // caller nulls the used entries itself.
            List<MatchThreeCell> tempList = new List<MatchThreeCell>(placeForBoosts);
            // Example: with 5 places and placeCount 2, a result might be [3, 0]; the -1 starting
            // values never equal a valid index.
            int[] tempArray = Enumerable.Repeat(-1, placeCount).ToArray();

            for (int i = 0; i < placeCount; i++)
            {
                int randomPlaceNumber = UnityEngine.Random.Range(0, tempList.Count());
                while (tempArray.Contains(randomPlaceNumber) || tempList[randomPlaceNumber] == null)
                {
                    randomPlaceNumber = UnityEngine.Random.Range(0, tempList.Count());
                }

                tempArray[i] = randomPlaceNumber;
                tempList[randomPlaceNumber] = null;
            }

            return tempArray;
        }

        void CreateBombsObject(MatchThreeElementType tempType, MatchThreeItem tempGo)
        {
            SpriteRenderer tempBoost = null;

            switch (tempType)
            {
                case MatchThreeElementType.M3_Bomb_1:
                    // Only M3_Bomb_1 to M3_Bomb_4 are handled, each loading BombIdlePath with its
                    // digit appended; any other type leaves tempBoost null and the parenting line
                    // throws.
                    tempBoost = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 1);
                    break;
                case MatchThreeElementType.M3_Bomb_2:
                    tempBoost = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 2);
                    break;
                case MatchThreeElementType.M3_Bomb_3:
                    tempBoost = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 3);
                   break;
                case MatchThreeElementType.M3_Bomb_4:
                    tempBoost = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 4);
                    break;
            }

            // The overlay is parented to the item, then placed in world space at the cell's
            // position 4 units lower on z, at unit local scale.
            tempBoost.transform.parent = tempGo.transform;
            // Setting alpha to 0 hides the item's own sprite while keeping its color channels.
            tempGo.m_spriteRenderer.color = new Color(tempGo.m_spriteRenderer.color.r, tempGo.m_spriteRenderer.color.g, tempGo.m_spriteRenderer.color.b, 0f);
            tempBoost.transform.position = tempGo.CurrentCell.transform.position
                                        + new Vector3(0, 0, -4f);
            tempBoost.transform.localScale = new Vector3(1, 1, 1);

            // The item's color becomes NONE, and the bomb object is recorded on the cell.
            tempGo.IsItemColor = MatchItemColor.NONE;
            tempGo.CurrentCell.CellModel.BombOnCell = tempBoost.gameObject;
        }

        void CreateRainbowObject(MatchThreeItem tempGo)
        {
            // The rainbow overlay sits at the item's centre at scale 1.1, is recorded on the cell,
            // has both its renderers at sorting order 0, and clears the item's color to NONE.
            ItemRainbow tempBoost = ObjectCreator<ItemRainbow>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdlePath);

            tempBoost.transform.parent = tempGo.transform;
            tempBoost.transform.localPosition = Vector3.zero;
            tempBoost.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            tempGo.CurrentCell.CellModel.RainbowOnCell = tempBoost.gameObject;
            tempBoost.m_spriteRenderer.sortingOrder = 0;
            tempBoost.CircleIdleAnim.sortingOrder = 0;
            tempGo.IsItemColor = MatchItemColor.NONE;
        }

        void SetSpriteAndMeshSetting(MatchThreeItem matchThreeItem, MatchThreeElementType currentType)
        {
            // The MorphingRenderer offset is taken from the given type. Boost callers pass
            // M3_None, and the sprite is always cleared.
            if (matchThreeItem.MorphingRenderer != null)
            {
                matchThreeItem.MorphingRenderer.offset = m_getOffset(currentType);
            }
            matchThreeItem.m_spriteRenderer.sprite = null;
        }

        public Vector3 GetCurrentGoPosition(int row, int column)
        {
            Vector3 tempVector = new Vector3();

            // Columns map to +x and rows to -y, scaled by CHIP_SIZE_AND_BORDER / 100. Example: a
            // constant of 100 at row 2, column 3 gives (3, -2, 0).
            float xPos = Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER * column / 100f;
            float yPos = -(Singleton<ApplicationContainer>.Instance.GlobalConst.CHIP_SIZE_AND_BORDER * row / 100f);
            tempVector = new Vector3(xPos, yPos, 0);

            return tempVector;
        }
    }
}
