/*
 * Static, level-wide state for the match-three board: a lose counter, a last-bombing flag, a goals
 * flag, and lists of factory cells, balloons, balloon-factory cells and teleporting cells. Its
 * helpers map chip and balloon types to colours, spawn a balloon visual on an item and test a cell
 * for clouds. InitMatchThreeLineModel must run before the list helpers, since the add and remove
 * helpers silently skip while their lists are null.
 */
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MatchThreeLineModel {
    /// <summary>
    /// This field is static and InitMatchThreeLineModel does not reset it, so its value survives
    /// re-initialization for the life of the app domain.
    /// </summary>
    public static int LoseLevelCount = 0;
    public static bool LastBombing = false;
    public static bool IsAllGoalsComplete { get; set; }
    public static List<MatchThreeCell> AllFactorysOnField { get; set; } //Завод воздушных шариков
    public static List<MatchThreeItem> AllBalloonsOnField { get; set; } //Воздушные шарики
    public static List<MatchThreeCell> AllBalloonsFactoryOnField { get; set; } //Завод по производству воздушных шариков

    public static List<MatchThreeCell> TeleportingItems { get; set; }

    /// <summary>
    /// Replaces every list with a new empty one rather than clearing it, so code still holding an
    /// old list keeps its old contents.
    /// </summary>
    public static void InitMatchThreeLineModel() {
        IsAllGoalsComplete = false;
        AllFactorysOnField = new List<MatchThreeCell>();
        AllBalloonsOnField = new List<MatchThreeItem>();
        AllBalloonsFactoryOnField = new List<MatchThreeCell>();
        TeleportingItems = new List<MatchThreeCell>();
        LastBombing = false;
    }

    /// <summary>
    /// Add does not check for duplicates, so a balloon added twice must be removed twice. Remove
    /// drops only the first match, and when the item is absent it returns false and changes
    /// nothing.
    /// </summary>
    public static void AddToAllBalloonsOnField(MatchThreeItem matchThreeItem) {
        if (AllBalloonsOnField != null) AllBalloonsOnField.Add(matchThreeItem);
    }

    public static void RemoveFromBalloonsOnField(MatchThreeItem matchThreeItem) {
        if (AllBalloonsOnField != null) AllBalloonsOnField.Remove(matchThreeItem);
    }

    public static void AddToBalloonsFactory(MatchThreeCell matchThreeCell) {
        if (AllBalloonsFactoryOnField != null) AllBalloonsFactoryOnField.Add(matchThreeCell);
    }

    public static void SetCurrentItemColor(MatchThreeItem matchThreeItem) {
        // Unity's bool conversion treats both null and destroyed objects as false, so neither is
        // touched. Types outside the twelve listed keep their current IsItemColor. For example,
        // M3_Balloon_Red and M3_Chip_Red both give RED.
        if (matchThreeItem) {
            switch (matchThreeItem.CurrentMatchThreeType) {
                case MatchThreeElementType.M3_Chip_White:
                case MatchThreeElementType.M3_Balloon_White:
                    matchThreeItem.IsItemColor = MatchItemColor.WHITE;
                    break;
                case MatchThreeElementType.M3_Chip_Blue:
                case MatchThreeElementType.M3_Balloon_Blue:
                    matchThreeItem.IsItemColor = MatchItemColor.BLUE;
                    break;
                case MatchThreeElementType.M3_Chip_Red:
                case MatchThreeElementType.M3_Balloon_Red:
                    matchThreeItem.IsItemColor = MatchItemColor.RED;
                    break;
                case MatchThreeElementType.M3_Chip_Green:
                case MatchThreeElementType.M3_Balloon_Green:
                    matchThreeItem.IsItemColor = MatchItemColor.GREEN;
                    break;
                case MatchThreeElementType.M3_Chip_Purple:
                case MatchThreeElementType.M3_Balloon_Purple:
                    matchThreeItem.IsItemColor = MatchItemColor.PURPLE;
                    break;
                case MatchThreeElementType.M3_Chip_Yellow:
                case MatchThreeElementType.M3_Balloon_Yellow:
                    matchThreeItem.IsItemColor = MatchItemColor.YELLOW;
                    break;
                default:
                    break;
            }
        }
    }

    public static void CreateBalloonsObject(MatchThreeElementType tempType, MatchThreeItem tempGo) {
        GameObject go = null;
        switch (tempType) {
            case MatchThreeElementType.M3_Balloon_White:
                // Each balloon type adds its own number to BalloonsIdlePath to form the path
                // passed to ObjectCreator.
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 201);
                break;
            case MatchThreeElementType.M3_Balloon_Blue:
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 202);
                break;
            case MatchThreeElementType.M3_Balloon_Red:
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 203);
                break;
            case MatchThreeElementType.M3_Balloon_Green:
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 204);
                break;
            case MatchThreeElementType.M3_Balloon_Purple:
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 205);
                break;
            case MatchThreeElementType.M3_Balloon_Yellow:
                go = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.BalloonsIdlePath + 206);
                break;
            default:
                break;
        }

        // Any tempType other than the six balloon types leaves go null, so this line throws
        // NullReferenceException, and tempGo.CurrentCell must also be set. The object is parented
        // to the item, placed at the cell's world position offset by -4 on z, given a local scale
        // of 1.3 by 1.2, and recorded as the cell model's BalloonOnCell.
        go.transform.parent = tempGo.transform;
        go.transform.position = tempGo.CurrentCell.transform.position + new Vector3(0f, 0f, -4f);
        go.transform.localScale = new Vector3(1.3f, 1.2f, 1f);
        tempGo.CurrentCell.CellModel.BalloonOnCell = go.gameObject;
    }

    public static bool CheckCellForClouds(MatchThreeCell ACell, MatchThreeCell BCell = null) {
        bool isCloud = false;
        // The result is true when at least one tile on ACell has type M3_Clouds. TilesOnCell must
        // not be null.
        var temp = from x in ACell.CellModel.TilesOnCell where x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds select x;
        if (temp.Count() > 0) {
            isCloud = true;
        }
        return isCloud;
    }
}
