/*
 * Reads the game's XML data files and turns them into model objects: star building levels, story
 * avatars, level scenarios, match-three field layouts, bomb explosion patterns, story graphs,
 * quest chains and camera actions. It also loads splash images from a folder next to the data
 * path. Most readers load a TextAsset through Resources.Load, and several first look for a loose
 * file beside the application's data folder. Level parsing runs from ReadXMLLevelModel into
 * LevelNodeParse, which uses StoryActionNodeParse; XMLMatchThree takes the resulting level list,
 * reads each level's markup through ReadMatchThreeXML and flattens it into grid arrays. The story
 * and quest readers share StoryActionNodeParse and StoryConditionNodeParse, and every reader
 * reuses the one XmlDocument field, reloading it on each call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.History;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Tools
{
    /// <summary>
    /// Класс для работы с xml хранилищими
    /// </summary>
    public class FileManager
    {
        // поле сохраняет в себе объект содержащий в себе данные xml
        private XmlDocument m_xmlDocument;
        // данный объект хранит в себе xml файл конкретного уровня
        private TextAsset m_xmlAsset;

        // конструктор класса, в нем инициализируем поля класса
        public FileManager()
        {
            // Every reader in this class shares this document and replaces its content with Load
            // or LoadXml, so no data carries over between calls; ReadMatchThreeXML swaps in a new
            // instance for all later calls.
            m_xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities named in a file are not fetched while
            // it loads.
            m_xmlDocument.XmlResolver = null;
        }

        /// <summary>
        /// Метод позволяет считать информацию об уровнях звездочки
        /// </summary>
        /// <param name="nameXMLfile"></param>
        /// <returns></returns>
        public Dictionary<string, List<StarBuildingModel>> ReadXMLStarBuildingModels(string nameXMLfile)
        {
            // Result maps each location name to the flat list of its star items, in file order.
            Dictionary<string, List<StarBuildingModel>> tempStarsLvlList = new Dictionary<string, List<StarBuildingModel>>();

            // Resources.Load returns null when no resource has this path, and the method then
            // returns an empty dictionary.
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // In debug mode a starbuilding.xml one folder above the data path, if present, is
                // read instead of the resource text; the resource must still exist, because this
                // check sits inside the null test.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && File.Exists(Path.Combine(UnityEngine.Application.dataPath, "../starbuilding.xml")))
                {
                    m_xmlDocument.Load(Path.Combine(UnityEngine.Application.dataPath, "../starbuilding.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                char _splitListSymbol = ',';

                // The root element must be named starbuilding; if it is missing, rootNode is null
                // and the loop below throws NullReferenceException.
                XmlNode rootNode = m_xmlDocument.SelectSingleNode("starbuilding");
                string _locationName = string.Empty;


                // Each child of the root is a location, and all of its items become one list for
                // that location.
                foreach (XmlNode locationsNode in rootNode.ChildNodes)//locationsNode = <location>
                {
                    List<StarBuildingModel> _starInLocationList = new List<StarBuildingModel>();

                    // цикл по тегам<location> и их атрибутам
                    if (locationsNode.Attributes.GetNamedItem("locationName") != null)
                    {
                        _locationName = locationsNode.Attributes.GetNamedItem("locationName").Value;
                    }
                    // Chapter children group the items; element names are not checked at either
                    // level, only their attributes.
                    foreach (XmlNode chapterNode in locationsNode.ChildNodes)
                    {
                        foreach (XmlNode itemNode in chapterNode.ChildNodes)//itemNode = <item>
                        {
                            StarBuildingModel _starObject = new StarBuildingModel();
                            string _progresseVariative = string.Empty;
                            string _nameOfScene = string.Empty;
                            int valueProgresse = 0;

                            // цикл по тегам<item> и их атрибутам
                            if (itemNode.Attributes.GetNamedItem("itemName") != null)
                            {
                                // itemName holds three underscore-separated parts, so "a_b_c"
                                // gives LocationName "a", IconName "b" and ItemName "c"; fewer
                                // than three parts throws IndexOutOfRangeException.
                                string[] tempValue = itemNode.Attributes.GetNamedItem("itemName").Value.Split('_');
                                _starObject.LocationName = tempValue[0];
                                _starObject.IconName = tempValue[1];
                                _starObject.ItemName = tempValue[2];
                            }
                            if (chapterNode.Attributes.GetNamedItem("chapterName") != null)
                            {
                                // The chapter number comes from the enclosing chapter element, so
                                // every item in one chapter shares it; int.Parse throws on a
                                // non-numeric value.
                                _starObject.ActivationChapter = int.Parse(chapterNode.Attributes.GetNamedItem("chapterName").Value);
                            }
                            if (itemNode.Attributes.GetNamedItem("itemProgress") != null)
                            {
                                _progresseVariative = itemNode.Attributes.GetNamedItem("itemProgress").Value;
                                string[] _progresses = _progresseVariative.Split(_splitListSymbol);

                                foreach (string progressOnStar in _progresses)
                                {
                                    // TryParse sets valueProgresse to 0 on failure, so "5,x,10"
                                    // adds 5, 0 and 10 instead of skipping the bad entry.
                                    int.TryParse(progressOnStar, out valueProgresse);
                                    _starObject.StarsForLevelUp.Add(valueProgresse);
                                }
                            }
                            if (itemNode.Attributes.GetNamedItem("itemReward") != null)
                            {
                                // Unlike the progress list, the reward uses int.Parse and throws
                                // FormatException on non-numeric text.
                                _starObject.PuzzlesForLevelUp = int.Parse(itemNode.Attributes.GetNamedItem("itemReward").Value);
                            }
                            if (itemNode.Attributes.GetNamedItem("blockerName") != null)
                            {
                                _starObject.BlockerName = itemNode.Attributes.GetNamedItem("blockerName").Value;
                            }
                            if (itemNode.Attributes.GetNamedItem("deactivateName") != null)
                            {
                                _starObject.DeactivateName = itemNode.Attributes.GetNamedItem("deactivateName").Value;
                            }
                            _starInLocationList.Add(_starObject);
                        }
                    }
                    // Dictionary.Add throws ArgumentException if two locations yield the same
                    // name.
                    tempStarsLvlList.Add(_locationName, _starInLocationList);
                }
            }
            return tempStarsLvlList;
        }

        /// <summary>
        /// Метод позволяет считать историю циутат
        /// </summary>
        /// <param name="nameXMLfile"></param>
        /// <returns></returns>
        public List<HistoryModel> ReadXMLHistoryModels(string nameXMLfile)
        {
            // Returns one HistoryModel per child of the chapters root, in file order; an empty
            // list comes back when the resource is missing.
            List<HistoryModel> _histCitats = new List<HistoryModel>();
            // прочитать XML файл по имени nameXMLfile
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // The debug override here is storyAvatars.xml one folder above the data path, and
                // it applies only when the resource itself also exists.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && File.Exists(Path.Combine(UnityEngine.Application.dataPath, "../storyAvatars.xml")))
                {
                    m_xmlDocument.Load(Path.Combine(UnityEngine.Application.dataPath, "../storyAvatars.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }

                XmlNode rootNode = m_xmlDocument.SelectSingleNode("chapters");
                foreach (XmlNode part in rootNode.ChildNodes)
                {
                    HistoryModel _oneHistory = new HistoryModel();
                    if (part.Attributes.GetNamedItem("number") != null)
                    {
                        int _number = 0;
                        // A non-numeric number attribute sets Chapter to 0, because TryParse
                        // writes 0 on failure.
                        int.TryParse(part.Attributes.GetNamedItem("number").Value, out _number);
                        _oneHistory.Chapter = _number;
                    }
                    if (part.Attributes.GetNamedItem("type") != null)
                    {
                        string _type = part.Attributes.GetNamedItem("type").Value;
                        // Only the exact, case-sensitive value "begin" sets IsBegin; any other
                        // type value sets it to false.
                        _oneHistory.IsBegin = (_type == "begin");
                    }

                    // Each child that has an index attribute adds one avatar id in document order;
                    // children without it are skipped, and unparsable values add 0.
                    foreach (XmlNode avatar in part.ChildNodes)
                    {
                        if (avatar.Attributes.GetNamedItem("index") != null)
                        {
                            int _index = 0;
                            int.TryParse(avatar.Attributes.GetNamedItem("index").Value, out _index);
                            _oneHistory.AvatarIdList.Add(_index);
                        }
                    }
                    _histCitats.Add(_oneHistory);
                }
            }
            return _histCitats;
        }

        /// <summary>
        /// Метод позволяет считать информацию об уровнях для дна игры
        /// </summary>
        /// <param name="nameXMLfile"></param>
        /// <returns></returns>
        public List<LevelModel> ReadXMLLevelModel(string nameXMLfile)
        {
            // Returns a flat list of level models in file order; one level element can produce
            // several entries.
            List<LevelModel> levels = new List<LevelModel>();

            // прочитать XML файл по имени nameXMLfile
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // Unlike the other debug overrides, scenario.xml is looked for inside the data
                // folder itself, not one level above it.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && File.Exists(Path.Combine(UnityEngine.Application.dataPath, "scenario.xml")))
                {
                    m_xmlDocument.Load(Path.Combine(UnityEngine.Application.dataPath, "scenario.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                // выбрать элемент по метке "game", затем "levels"
                XmlNode rootNode = m_xmlDocument.SelectSingleNode("game");

                // Levels live under game/levels; if either element is missing, a node is null and
                // the next access throws NullReferenceException.
                XmlNode levelsNode = rootNode.SelectSingleNode("levels");
                // Цикл преобразует список обьектов <level> в массив обьектов LevelModel
                foreach (XmlNode part in levelsNode.ChildNodes)// part = <level>
                {
                    int _levelNumber = 0;
                    if (part.Attributes.GetNamedItem("levelNumber") != null)
                    {
                        int.TryParse(part.Attributes.GetNamedItem("levelNumber").Value, out _levelNumber);
                    }
                    // The initial -1 never survives: a missing bgIndex is set to 0 below, and a
                    // present but unparsable one is set to 0 by TryParse, so both give background
                    // 0.
                    int _bgIndex = -1;
                    if (part.Attributes.GetNamedItem("bgIndex") != null)
                    {
                        int.TryParse(part.Attributes.GetNamedItem("bgIndex").Value, out _bgIndex);
                    }
                    else
                    {
                        _bgIndex = 0;
                    }
                    // A level without chapterId is grouped under the hub chapter "common".
                    string _mapHubChapterId = "common";
                    if (part.Attributes.GetNamedItem("chapterId") != null)
                    {
                        _mapHubChapterId = part.Attributes.GetNamedItem("chapterId").Value;
                    }
                    // A level of type "bonuse" becomes one container model with its children as
                    // SubLevels; any other level turns each child into its own top-level entry.
                    if (part.Attributes.GetNamedItem("type") != null && part.Attributes.GetNamedItem("type").Value == "bonuse")
                    {
                        LevelModel _complexBonuseLevel = new LevelModel();
                        _complexBonuseLevel.LevelNumber = _levelNumber;
                        _complexBonuseLevel.BgIndex = _bgIndex;
                        _complexBonuseLevel.Type = "bonuse";
                        _complexBonuseLevel.MapHubChapterId = _mapHubChapterId;
                        int _index = 0;
                        foreach (XmlNode subPart in part.ChildNodes)
                        {
                            LevelModel model = new LevelModel();
                            model.LevelNumber = _levelNumber;
                            // LevelNodeParse fills the passed model in place and returns it; the
                            // level-wide number, background and chapter are copied onto every
                            // sub-level.
                            model = LevelNodeParse(subPart, model);
                            model.BgIndex = _bgIndex;
                            model.MapHubChapterId = _mapHubChapterId;
                            _index++;
                            // Sub-level indices are 1-based in child order, so the third child
                            // gets IndexBonuseLevel 3.
                            model.IndexBonuseLevel = _index;
                            _complexBonuseLevel.SubLevels.Add(model);
                        }

                        levels.Add(_complexBonuseLevel);
                    }
                    else
                    {
                        // Цикл проходит по тегам <level>, находящихся в <levels>
                        foreach (XmlNode miniPart in part.ChildNodes)// miniPart = <levelX>
                        {
                            // Every child of a normal level becomes a separate LevelModel with the
                            // same LevelNumber; for example, three children of level 7 give three
                            // entries numbered 7.
                            LevelModel model = new LevelModel();
                            model = LevelNodeParse(miniPart, model);
                            model.LevelNumber = _levelNumber;
                            model.BgIndex = _bgIndex;
                            model.MapHubChapterId = _mapHubChapterId;
                            levels.Add(model);
                        }
                    }
                }
            }
            return levels;
        }

        public List<MatchThreeMarckUpModel> XMLMatchThree(List<LevelModel> levels)
        {
            MatchThreeModel tempMatchThreeXml = null;
            List<MatchThreeMarckUpModel> XmlMatchThreeOutput = new List<MatchThreeMarckUpModel>();
            // Builds one grid markup for each entry in levels by reading the markup file named
            // after its LevelNumber, so entries that share a number are read and output once each.
            foreach (LevelModel lewewew in levels)
            {
                tempMatchThreeXml = ReadMatchThreeXML(lewewew.LevelNumber.ToString());
                // Levels with no markup file or no fields are skipped, so the output can be
                // shorter than the input, and its indices need not match those of levels.
                if (tempMatchThreeXml == null || tempMatchThreeXml.SizeFields.Count == 0)
                    continue;
                int ROWS_COUNT = (int)tempMatchThreeXml.SizeFields[0].x;
                int COLUMNS_COUNT = (int)tempMatchThreeXml.SizeFields[0].y;
                // The grid arrays are sized from the global MATCHTHREE constants, not from the
                // file's rows and cols, which are kept separately in RowsCount and ColumnsCount.
                MatchThreeMarckUpModel _tempModelOfLevel = new MatchThreeMarckUpModel(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT, Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT);
                _tempModelOfLevel.LevelNumber = lewewew.LevelNumber;
                _tempModelOfLevel.MovesCount = tempMatchThreeXml.Atributes.moves;
                _tempModelOfLevel.AnchorsOnMoment = tempMatchThreeXml.Atributes.AnchorsOnMoment;
                // Tasks[0] is read without a check, so a markup file with an empty tasks element
                // throws ArgumentOutOfRangeException here.
                _tempModelOfLevel.TaskOneCount = tempMatchThreeXml.Tasks[0].count;
                _tempModelOfLevel.TaskOneType = tempMatchThreeXml.Tasks[0].element;
                _tempModelOfLevel.BalloonsOnField = tempMatchThreeXml.Atributes.BalloonsOnField;

                _tempModelOfLevel.RowsCount = (int)tempMatchThreeXml.SizeFields[0].x;
                _tempModelOfLevel.ColumnsCount = (int)tempMatchThreeXml.SizeFields[0].y;
                _tempModelOfLevel.IsAnchorGeneratorLevel = tempMatchThreeXml.IsAnchorGenratorLevel;

                // A second task is optional; without it TaskTwoCount is 0 and TaskTwoType keeps
                // its default.
                if (tempMatchThreeXml.Tasks.Count > 1)
                {
                    _tempModelOfLevel.TaskTwoCount = tempMatchThreeXml.Tasks[1].count;
                    _tempModelOfLevel.TaskTwoType = tempMatchThreeXml.Tasks[1].element;
                }
                else
                {
                    _tempModelOfLevel.TaskTwoCount = 0;
                }

                // Level colours are the element values of the factory settings, in file order.
                for (int i = 0; i < tempMatchThreeXml.FactorySetinngs.Count; i++)
                {
                    _tempModelOfLevel.LevelColors.Add(tempMatchThreeXml.FactorySetinngs[i].element);
                }

                int IndexRowOneHero = -1;
                int IndexColumnOneHero = -1;
                // Markup row r holds file row r - 1, which leaves markup row 0 free for markers
                // placed above a cell. The loop therefore starts at 1, and file rows beyond
                // MATCHTHREE_ROWS_COUNT - 2 are never read; a file cell at row 0, column 2 lands
                // in markup [1, 2].
                for (int row = 1; row < Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT; row++)
                {
                    for (int column = 0; column < Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT; column++)
                    {
                        // Every visited slot gets a fresh object list before its cell is looked
                        // up, whether or not the file has a cell there.
                        _tempModelOfLevel.ObjectsOnCellMarkup[row, column] = new List<ElementInCell>();
                        Cell _tempCell = null;
                        // Only the field with id 1 supplies cells, and a file without it makes
                        // this indexer throw KeyNotFoundException; Find returns the first match,
                        // so with duplicate coordinates the earliest cell wins.
                        _tempCell = tempMatchThreeXml.Fields[1].Find(c => (c.row == row - 1) && c.col == column);
                        if (_tempCell == null)
                            _tempModelOfLevel.CellsMarkup[row, column] = 0;
                        else
                        {
                            IndexRowOneHero = row;
                            IndexColumnOneHero = column;
                            if (_tempCell.isFactory)
                            {
                                // A factory cell marks the slot above it with cell value 3 and
                                // item value 4. That row was processed in the previous iteration,
                                // so these writes replace what its own cell stored there.
                                _tempModelOfLevel.CellsMarkup[row - 1, column] = 3;
                                _tempModelOfLevel.ItemsMarkup[row - 1, column] = 4;
                                if (_tempCell.generatorPatern != null && _tempCell.generatorPatern.Count > 0)
                                {
                                    ElementInCell _tempElement = new ElementInCell();
                                    _tempElement.generatorIcon = _tempCell.generatorIcon;
                                    _tempElement.generatorPatern = _tempCell.generatorPatern;
                                    // When the factory has a generator pattern, the slot above
                                    // gets cell value 550 and a new object list holding only this
                                    // generator element, replacing the list made for that slot
                                    // earlier.
                                    _tempElement.elementIndex = 550;
                                    _tempModelOfLevel.ObjectsOnCellMarkup[row - 1, column] = new List<ElementInCell>();
                                    _tempModelOfLevel.ObjectsOnCellMarkup[row - 1, column].Add(_tempElement);

                                    _tempModelOfLevel.CellsMarkup[row - 1, column] = 550;
                                }
                            }
                            // Every cell found in the file gets cell value 2 and item value 4
                            // before its items are applied, so a cell whose items set no item
                            // value keeps 4.
                            _tempModelOfLevel.CellsMarkup[row, column] = 2;
                            _tempModelOfLevel.ItemsMarkup[row, column] = 4;

                            foreach (ElementInCell el in _tempCell.items)
                            {
                                // Items are routed by index group: the first group sets
                                // ItemsMarkup, so with several such items the last one wins; 207
                                // also keeps the element object; 300–302, 500 and 501 only keep
                                // the object; tile indices are appended to the tile string; 400 is
                                // stored as the gnome; any other index is ignored.
                                switch (el.elementIndex)
                                {
                                    //red yellow green lightblue darkblue purple rainbow light
                                    case 200:
                                    case 201:
                                    case 202:
                                    case 203:
                                    case 204:
                                    case 205:
                                    case 206:
                                    case 208:
                                    case 100:
                                    case 101:
                                    case 102:
                                    case 103:
                                    case 104:
                                    case 105:
                                    case 106:
                                    case 154: //anchor
                                    case 155: //anchor
                                    case 156: //anchor
                                    case 157: //anchor
                                    case 158: //anchor
                                        _tempModelOfLevel.ItemsMarkup[row, column] = el.elementIndex;
                                        break;

                                    case 207://mirror
                                        _tempModelOfLevel.ItemsMarkup[row, column] = el.elementIndex;
                                        _tempModelOfLevel.ObjectsOnCellMarkup[row, column].Add(el);
                                        break;
                                    case 300: // grammofon
                                    case 301:
                                    case 302:
                                        _tempModelOfLevel.ObjectsOnCellMarkup[row, column].Add(el);
                                        break;
                                    case 303: // ground
                                    case 304: // ground2
                                    case 305: // stone
                                    case 306: // stone2
                                    case 307: // branch
                                    case 308: // branch2
                                    case 309: // leftUp
                                    case 310: // rightUp
                                    case 311: // leftDown
                                    case 312: // rightDown
                                    case 313: // river
                                    case 350: // bg3
                                    case 351:
                                    case 352:
                                    case 353:
                                        // Tiles build up as colon-prefixed text in item order;
                                        // items 303 and then 313 append ":303:313" to whatever
                                        // tile text the cell already holds.
                                        _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + ":";
                                        _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + el.elementIndex;
                                        break;
                                    case 400: // gnome
                                        _tempModelOfLevel.GnomesMarkup[row, column] = el;
                                        break;
                                    case 500:
                                    case 501:
                                        _tempModelOfLevel.ObjectsOnCellMarkup[row, column].Add(el);
                                        break;
                                }
                            }
                            // The anchor-getter and balloon-generator flags append 601 and 602
                            // after any item tiles, so a cell with tile 305 and both flags ends
                            // with ":305:601:602".
                            if (_tempCell.isAnchorGetter)
                            {
                                _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + ":";
                                _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + "601";
                            }
                            if (_tempCell.isBalloonGenerator)
                            {
                                _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + ":";
                                _tempModelOfLevel.TilesOnCellMarkup[row, column] = _tempModelOfLevel.TilesOnCellMarkup[row, column] + "602";
                            }
                        }
                    }
                }
                // Each level that was not skipped adds exactly one markup model, in the order of
                // levels.
                XmlMatchThreeOutput.Add(_tempModelOfLevel);
            }
            return XmlMatchThreeOutput;
        }

        /// <summary>
        /// Метод позволяет считать разметку уровня три в ряд
        /// </summary>
        /// <param name="nameXMLfile"></param>
        /// <returns></returns>
        public MatchThreeModel ReadMatchThreeXML(string nameXMLfile)
        {
            // Returns an empty model for a null or empty name, null when no markup file exists or
            // a field has no id, and otherwise a model filled from attributes, tasks,
            // factorySettings and fields.
            MatchThreeModel _oneMatchThree = new MatchThreeModel();
            if(!string.IsNullOrEmpty(nameXMLfile))
            { 
                // очищаем XMLdocument для избежания ошибок
                m_xmlDocument = new XmlDocument();
                // The new document replaces the shared field for every later call, so the resolver
                // setting has to be applied again here.
                m_xmlDocument.XmlResolver = null;

                // прочитать XML файл по имени nameXMLfile
                TextAsset _testText = null;
                // A loose file under MatchThreeMarkup/Levels, one folder above the data path,
                // takes precedence over the resource in every mode, not only in debug mode.
                if (File.Exists(Path.Combine(UnityEngine.Application.dataPath, "../MatchThreeMarkup/Levels/"+ nameXMLfile + ".xml")))
                {
                    m_xmlDocument.Load(Path.Combine(UnityEngine.Application.dataPath, "../MatchThreeMarkup/Levels/"+ nameXMLfile + ".xml"));
                }
                else
                {
                    _testText = (TextAsset)Resources.Load("MatchThreeMarkup/Levels/" + nameXMLfile);
                    if (_testText == null)
                        return null;
                    m_xmlDocument.LoadXml(_testText.text);
                }
                // The level root and its attributes, tasks, factorySettings and fields children
                // must all exist; a missing one leaves a null node, and the next access throws.
                XmlNode rootNode = m_xmlDocument.SelectSingleNode("level");

                XmlNode atributesNode = rootNode.SelectSingleNode("attributes");
                // One scratch integer serves the numeric attributes below; TryParse resets it to 0
                // whenever parsing fails.
                int _tempAtribiutesInt = 0;
                if (atributesNode.Attributes.GetNamedItem("moves") != null)
                {
                    int.TryParse(atributesNode.Attributes.GetNamedItem("moves").Value, out _tempAtribiutesInt);
                    _oneMatchThree.Atributes.moves = _tempAtribiutesInt;
                }
                if (atributesNode.Attributes.GetNamedItem("score") != null)
                {
                    int.TryParse(atributesNode.Attributes.GetNamedItem("score").Value, out _tempAtribiutesInt);
                    _oneMatchThree.Atributes.score = _tempAtribiutesInt;
                }
                if (atributesNode.Attributes.GetNamedItem("anchorsOnMoment") != null)
                {
                    int.TryParse(atributesNode.Attributes.GetNamedItem("anchorsOnMoment").Value, out _tempAtribiutesInt);
                    _oneMatchThree.Atributes.AnchorsOnMoment = _tempAtribiutesInt;
                }
                if (atributesNode.Attributes.GetNamedItem("balloonsOnField") != null)
                {
                    int.TryParse(atributesNode.Attributes.GetNamedItem("balloonsOnField").Value, out _tempAtribiutesInt);
                    _oneMatchThree.Atributes.BalloonsOnField = _tempAtribiutesInt;
                }

                atributesNode = rootNode.SelectSingleNode("tasks");
                foreach (XmlNode partNode in atributesNode.ChildNodes)
                {
                    int _tempCount = 0;
                    int _tempElement = 0;
                    if (partNode.Attributes.GetNamedItem("element") != null)
                    {
                        int.TryParse(partNode.Attributes.GetNamedItem("element").Value, out _tempElement);
                    }
                    if (partNode.Attributes.GetNamedItem("count") != null)
                    {
                        int.TryParse(partNode.Attributes.GetNamedItem("count").Value, out _tempCount);
                    }
                    // A missing or unparsable element or count defaults to 0, and tasks are added
                    // in file order; XMLMatchThree relies on that order for task one and task two.
                    _oneMatchThree.Tasks.Add(new Task() { count = _tempCount, element = _tempElement });
                }

                atributesNode = rootNode.SelectSingleNode("factorySettings");
                foreach (XmlNode partNode in atributesNode.ChildNodes)
                {
                    int _tempCoef = 0;
                    int _tempCount = 0;
                    int _tempElement = 0;
                    char _symbolForCoeft = '%';
                    if (partNode.Attributes.GetNamedItem("value") != null)
                    {
                        int.TryParse(partNode.Attributes.GetNamedItem("value").Value, out _tempElement);
                    }
                    if (partNode.Attributes.GetNamedItem("coefficient") != null)
                    {
                        string _stringCoef = partNode.Attributes.GetNamedItem("coefficient").Value;
                        // A coefficient ending in % is a weight, otherwise it is a count: "25%" is
                        // cut at the % to "25" and gives coeficient 25 and count 0, while "3"
                        // gives count 3 and coeficient 0.
                        if (_stringCoef.Contains(_symbolForCoeft))
                        {
                            _stringCoef = _stringCoef.Remove(_stringCoef.IndexOf(_symbolForCoeft));
                            int.TryParse(_stringCoef, out _tempCoef);
                        }
                        else
                        {
                            int.TryParse(_stringCoef, out _tempCount);
                        }
                    }
                    _oneMatchThree.FactorySetinngs.Add(new FactorySeting() { coeficient = _tempCoef, count = _tempCount, element = _tempElement });
                }

                atributesNode = rootNode.SelectSingleNode("fields");

                foreach (XmlNode fieldNode in atributesNode.ChildNodes)
                {
                    // A field without an id stops the whole read and returns null, discarding the
                    // fields already parsed.
                    if (fieldNode.Attributes.GetNamedItem("id") != null)
                    { int.TryParse(fieldNode.Attributes.GetNamedItem("id").Value, out _tempAtribiutesInt); }
                    else { Debug.Log("Can not id field"); return null; }

                    int _fieldId = _tempAtribiutesInt;
                    // A repeated field id makes Dictionary.Add throw ArgumentException.
                    _oneMatchThree.Fields.Add(_fieldId, new List<Cell>());

                    int _tempRows = 0;
                    int _tempCols = 0;
                    if (fieldNode.Attributes.GetNamedItem("rows") != null)
                    { int.TryParse(fieldNode.Attributes.GetNamedItem("rows").Value, out _tempRows); }
                    if (fieldNode.Attributes.GetNamedItem("cols") != null)
                    { int.TryParse(fieldNode.Attributes.GetNamedItem("cols").Value, out _tempCols); }
                    // SizeFields follows field order in the file, so SizeFields[0] is the size of
                    // the first field listed, which need not be field 1, the one XMLMatchThree
                    // reads cells from.
                    _oneMatchThree.SizeFields.Add(new Vector2(_tempRows, _tempCols));

                    foreach (XmlNode valuesNode in fieldNode.ChildNodes)
                    {
                        // Cells sit two levels below the field, under intermediate children, and
                        // all of them go into the one list for this field.
                        foreach (XmlNode cellNode in valuesNode.ChildNodes)
                        {
                            Cell _tempCell = new Cell();
                            if (cellNode.Attributes.GetNamedItem("row") != null)
                            { int.TryParse(cellNode.Attributes.GetNamedItem("row").Value, out _tempAtribiutesInt); }
                            _tempCell.row = _tempAtribiutesInt;
                            if (cellNode.Attributes.GetNamedItem("col") != null)
                            { int.TryParse(cellNode.Attributes.GetNamedItem("col").Value, out _tempAtribiutesInt); }
                            _tempCell.col = _tempAtribiutesInt;

                            if (cellNode.Attributes.GetNamedItem("isFactory") != null)
                            {
                                _tempCell.isFactory = true;
                                if (cellNode.Attributes.GetNamedItem("generatorIcon") != null)
                                {
                                    string _tempStr = cellNode.Attributes.GetNamedItem("generatorIcon").Value;
                                    _tempCell.generatorIcon = _tempStr;
                                }
                                if (cellNode.Attributes.GetNamedItem("generatorPatern") != null)
                                {
                                    string[] tempArray = cellNode.Attributes.GetNamedItem("generatorPatern").Value.Split(',');
                                    _tempCell.generatorPatern = new List<int>();
                                    foreach (string str in tempArray)
                                    {
                                        // Any pattern entry equal to 200 marks the whole level as
                                        // an anchor generator level, and the flag then stays set
                                        // for every later cell; int.Parse throws on an empty or
                                        // non-numeric entry.
                                        int tempInt = int.Parse(str);
                                        if(!_oneMatchThree.IsAnchorGenratorLevel)
                                        {
                                            if(tempInt == 200)
                                            {
                                                _oneMatchThree.IsAnchorGenratorLevel = true;
                                            }
                                        }
                                        _tempCell.generatorPatern.Add(int.Parse(str));
                                    }
                                }
                            }
                            if(cellNode.Attributes.GetNamedItem("isAnchorGetter") != null)
                            {
                                _tempCell.isAnchorGetter = true;
                            }
                            if(cellNode.Attributes.GetNamedItem("isBalloonGenerator") != null)
                            {
                                _tempCell.isBalloonGenerator = true;
                            }
                            // Child elements without an element attribute are ignored; each other
                            // child becomes one ElementInCell, in file order.
                            foreach (XmlNode elementsNode in cellNode.ChildNodes)
                            {

                                if (elementsNode.Attributes.GetNamedItem("element") != null)
                                {
                                    int.TryParse(elementsNode.Attributes.GetNamedItem("element").Value, out _tempAtribiutesInt);
                                    ElementInCell _tempElementInCell = new ElementInCell();
                                    _tempElementInCell.elementIndex = _tempAtribiutesInt;
                                    if (elementsNode.Attributes.GetNamedItem("part") != null)
                                    {
                                        // part is read as "object;part", so "2;5" gives
                                        // objectCollectingIndex 2 and partCollectingIndex 5; a
                                        // value without a semicolon throws
                                        // IndexOutOfRangeException.
                                        string[] _arrayPartAndObj = elementsNode.Attributes.GetNamedItem("part").Value.Split(';');
                                        int _partCollObj = int.Parse(_arrayPartAndObj[0]);
                                        int _indexPart = int.Parse(_arrayPartAndObj[1]);

                                        CollectingObject _tempCollObj = new CollectingObject();

                                        _tempCollObj.objectCollectingIndex = _partCollObj;
                                        _tempCollObj.partCollectingIndex = _indexPart;

                                        if (elementsNode.Attributes.GetNamedItem("bodyOrientation") != null)
                                        {
                                            // bodyOrientation lists columns, rows and rotation in
                                            // that order, so "3;2;90" gives 2 rows, 3 columns and
                                            // rotation 90.
                                            string[] BodyVariativ = elementsNode.Attributes.GetNamedItem("bodyOrientation").Value.Split(';');
                                            _tempCollObj.objectRowsCount = int.Parse(BodyVariativ[1]);
                                            _tempCollObj.objectColumnsCount = int.Parse(BodyVariativ[0]);
                                            _tempCollObj.objectRotation = int.Parse(BodyVariativ[2]);
                                        }

                                        _tempElementInCell.collectingObject.Add(_tempCollObj);
                                    }
                                    if (elementsNode.Attributes.GetNamedItem("portalConnect") != null)
                                    {
                                        // portalConnect is a pair "a;b" written into the element's
                                        // first two portal slots.
                                        string[] tempArray = elementsNode.Attributes.GetNamedItem("portalConnect").Value.Split(';');
                                        _tempElementInCell.portalConnect[0] = int.Parse(tempArray[0]);
                                        _tempElementInCell.portalConnect[1] = int.Parse(tempArray[1]);
                                    }
                                    if (elementsNode.Attributes.GetNamedItem("addMove") != null)
                                    {
                                        _tempElementInCell.addMoveCount = int.Parse(elementsNode.Attributes.GetNamedItem("addMove").Value);
                                    }
                                    _tempCell.items.Add(_tempElementInCell);
                                }
                            }
                            // The cell goes into the list created for its field id when that field
                            // was first read above.
                            _oneMatchThree.Fields[_fieldId].Add(_tempCell);
                        }
                    }
                }
            }
            return _oneMatchThree;
        }

        public MatchThreeBombExplosionMarkUpModel XMLMatchThreeBombsExplosions(string nameXMLfile)
        {
            // Returns null when the resource is missing; otherwise returns a model with one index
            // list for each child that has an expl attribute.
            MatchThreeBombExplosionMarkUpModel _tempBombsExplosionXML = null;
            // прочитать XML файл по имени nameXMLfile
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // This reader has no loose-file override; the resource text is what gets parsed.
                m_xmlDocument.LoadXml(m_xmlAsset.text);

                XmlNode rootNode = m_xmlDocument.SelectSingleNode("explosions");
                // Цикл преобразует список обьектов взрывов в списки индексов
                _tempBombsExplosionXML = new MatchThreeBombExplosionMarkUpModel();
                foreach (XmlNode part in rootNode.ChildNodes)
                {
                    if (part.Attributes.GetNamedItem("expl") != null)
                    {
                        string _expl = part.Attributes.GetNamedItem("expl").Value;
                        // Each expl value is a comma-separated list of integers, so "1,5,9" adds
                        // [1, 5, 9]; an empty or non-numeric entry makes int.Parse throw
                        // FormatException.
                        _tempBombsExplosionXML.ExplosionsMarkup.Add(_expl.Split(',').Select(int.Parse).ToList());
                    }
                }
            }
            return _tempBombsExplosionXML;
        }

        /// <summary>
        /// Метод считывает информацию об уровне с обьекта xml
        /// </summary>
        /// <param name="node"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private LevelModel LevelNodeParse(XmlNode node, LevelModel model)
        {
            // Fills the model from optional attributes of one level element; an attribute that is
            // absent leaves its property unchanged. Most integers use TryParse, which gives 0 on
            // bad text, while booleans, enums and a few integers use Parse and throw.
            int tempCount = 0;
            float tempFloat = 0;
            if (node.Attributes.GetNamedItem("typeGP") != null)
            {
                model.TypeGP = node.Attributes.GetNamedItem("typeGP").Value;
            }
            else
            {
                // Without typeGP, the level gets the name of ProgresType.All.
                model.TypeGP = Assets.Scripts.System.Application.ProgresType.All.ToString();
            }
            if (node.Attributes.GetNamedItem("totalScore") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("totalScore").Value, out tempCount);
                model.TotalScore = tempCount;
                for (int i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_SCORE.Count; i++)
                {
                    PlayersBot player = (PlayersBot)global::System.Enum.Parse(typeof(PlayersBot), "player_" + (i + 1));
                    // Adds one bot score for each BOT_SCORE entry, named player_1, player_2 and so
                    // on; Enum.Parse throws if PlayersBot has no such name. Each score is
                    // totalScore × (factor + random jitter in [-0.03, 0.03]) ×
                    // NEEDE_SCORE_FOR_THREE_STAR, truncated; 1000, 0.5, 0.01 and a multiplier of 2
                    // give 1020.
                    model.BotScore.Add(new KeyValuePair<PlayersBot, int>(player, (int)((tempCount * (Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_SCORE[i] + Random.Range(-0.03f, 0.03f))) * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR)));

                }
            }
            if (node.Attributes.GetNamedItem("type") != null) {model.Type = node.Attributes.GetNamedItem("type").Value;}
            if (node.Attributes.GetNamedItem("time") != null)
            { int.TryParse(node.Attributes.GetNamedItem("time").Value, out tempCount);  model.Time = tempCount; }

            if (node.Attributes.GetNamedItem("pairsCount") != null)
            { int.TryParse(node.Attributes.GetNamedItem("pairsCount").Value, out tempCount); model.PairCount = tempCount; }

            if (node.Attributes.GetNamedItem("secondPairsCount") != null)
            { int.TryParse(node.Attributes.GetNamedItem("secondPairsCount").Value, out tempCount); model.SecondPairCount = tempCount; }

            if (node.Attributes.GetNamedItem("thirdPairsCount") != null)
            { int.TryParse(node.Attributes.GetNamedItem("thirdPairsCount").Value, out tempCount); model.ThirdPairCount = tempCount; }

            if (node.Attributes.GetNamedItem("fakeCount") != null)
            { int.TryParse(node.Attributes.GetNamedItem("fakeCount").Value, out tempCount); model.FakeCount = tempCount; }

            // bool.Parse accepts only "true" or "false", in any letter case, and throws on other
            // text such as "1".
            if (node.Attributes.GetNamedItem("isDouble") != null) { model.IsDouble = bool.Parse(node.Attributes.GetNamedItem("isDouble").Value); }

            if (node.Attributes.GetNamedItem("isBW") != null) { model.IsBlackWhite = bool.Parse(node.Attributes.GetNamedItem("isBW").Value); }

            if (node.Attributes.GetNamedItem("isMoving") != null) { model.IsMoving = bool.Parse(node.Attributes.GetNamedItem("isMoving").Value); }

            if (node.Attributes.GetNamedItem("isStaying") != null) { model.IsStaying = bool.Parse(node.Attributes.GetNamedItem("isStaying").Value); }

            if (node.Attributes.GetNamedItem("groups") != null)
            { int.TryParse(node.Attributes.GetNamedItem("groups").Value, out tempCount); model.Groups = tempCount; }

            if (node.Attributes.GetNamedItem("countOfBombs") != null)
            { int.TryParse(node.Attributes.GetNamedItem("countOfBombs").Value, out tempCount); model.CountOfBombs = tempCount; }

            if (node.Attributes.GetNamedItem("countOfLeaves") != null)
            { int.TryParse(node.Attributes.GetNamedItem("countOfLeaves").Value, out tempCount); model.CountOfLeaves = tempCount; }

            if (node.Attributes.GetNamedItem("speed") != null)
            { float.TryParse(node.Attributes.GetNamedItem("speed").Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tempFloat); model.Speed = tempFloat; }
            if (node.Attributes.GetNamedItem("botSpeed") != null)
            { float.TryParse(node.Attributes.GetNamedItem("botSpeed").Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tempFloat); model.BotSpeed = tempFloat; }

            if (node.Attributes.GetNamedItem("botWaitTime") != null)
            { float.TryParse(node.Attributes.GetNamedItem("botWaitTime").Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tempFloat); model.BotWaitTime = tempFloat; }

            if (node.Attributes.GetNamedItem("botFighter") != null)
            { int.TryParse(node.Attributes.GetNamedItem("botFighter").Value, out tempCount); model.BotFighter = tempCount; }

            if (node.Attributes.GetNamedItem("siluet") != null)
            { int.TryParse(node.Attributes.GetNamedItem("siluet").Value, out tempCount); model.Siluet = tempCount; }

            if (node.Attributes.GetNamedItem("word") != null)
            { int.TryParse(node.Attributes.GetNamedItem("word").Value, out tempCount); model.Word = tempCount; }

            if (node.Attributes.GetNamedItem("cardSpot") != null)
            { int.TryParse(node.Attributes.GetNamedItem("cardSpot").Value, out tempCount); model.CardSpot = tempCount; }

            if (node.Attributes.GetNamedItem("itemsOnCard") != null)
            { int.TryParse(node.Attributes.GetNamedItem("itemsOnCard").Value, out tempCount); model.ItemsOnCard = tempCount; }

            if (node.Attributes.GetNamedItem("falseCard") != null)
            { int.TryParse(node.Attributes.GetNamedItem("falseCard").Value, out tempCount); model.FalseCard = tempCount; }

            if (node.Attributes.GetNamedItem("isColor") != null) { model.IsColor = bool.Parse(node.Attributes.GetNamedItem("isColor").Value); }

            if (node.Attributes.GetNamedItem("isRotate") != null) { model.IsRotate = bool.Parse(node.Attributes.GetNamedItem("isRotate").Value); }

            //boxes
            if (node.Attributes.GetNamedItem("box1") != null && node.Attributes.GetNamedItem("box1Count") != null)
            {
                // A box counts only when both its type and its count are present. The first box's
                // count replaces PairCount taken from pairsCount, and each later box adds to it,
                // so box1Count 3 and box2Count 2 give 5; without box1, the later boxes add onto
                // pairsCount instead.
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)global::System.Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box1").Value), int.Parse(node.Attributes.GetNamedItem("box1Count").Value)));
                model.PairCount = model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box2") != null && node.Attributes.GetNamedItem("box2Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)global::System.Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box2").Value), int.Parse(node.Attributes.GetNamedItem("box2Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box3") != null && node.Attributes.GetNamedItem("box3Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)global::System.Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box3").Value), int.Parse(node.Attributes.GetNamedItem("box3Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box4") != null && node.Attributes.GetNamedItem("box4Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)global::System.Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box4").Value), int.Parse(node.Attributes.GetNamedItem("box4Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            //endBoxes
            if (node.Attributes.GetNamedItem("taskOneType") != null)
            { model.taskOneType = (MatchThreeElementType)global::System.Enum.ToObject(typeof(MatchThreeElementType), int.Parse(node.Attributes.GetNamedItem("taskOneType").Value)); }

            // Enum.ToObject accepts any integer, so a task type number with no matching member
            // still produces a value of the enum type.
            if (node.Attributes.GetNamedItem("taskTwoType") != null)
            { model.taskTwoType = (MatchThreeElementType)global::System.Enum.ToObject(typeof(MatchThreeElementType), int.Parse(node.Attributes.GetNamedItem("taskTwoType").Value)); }

            if (node.Attributes.GetNamedItem("taskOneCount") != null)
            { model.taskOneCount = int.Parse(node.Attributes.GetNamedItem("taskOneCount").Value); }

            if (node.Attributes.GetNamedItem("taskTwoCount") != null)
            { model.taskTwoCount = int.Parse(node.Attributes.GetNamedItem("taskTwoCount").Value); }

            if (node.Attributes.GetNamedItem("moves") != null)
            { model.movesCount = int.Parse(node.Attributes.GetNamedItem("moves").Value); }
            if (node.Attributes.GetNamedItem("items") != null)
            {
                string _xmlStr = node.Attributes.GetNamedItem("items").Value;
                // The items grid has SIZE_PEPLINE_FIELD.y rows of SIZE_PEPLINE_FIELD.x entries and
                // is filled row by row.
                string[][] _parseArray = new string[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y][];
                for (int i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y; i++)
                {
                    _parseArray[i] = new string[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x];
                }
                int _index = 0;
                int _mirror = 0;
                string[] _parseXMLArray = _xmlStr.Split(',');
                // Every x values start a new row: with x = 3, "a,b,c,d" fills row 0 with a, b and
                // c and row 1 with d, leaving the rest null; more than x × y values throw
                // IndexOutOfRangeException.
                for (int i = 0; i < _parseXMLArray.Length; i++)
                {
                    if (i > 0)
                    {
                        if (i % Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x == 0)
                        {
                            _mirror = 0;
                            _index++;
                        }
                    }
                    _parseArray[_index][_mirror] = _parseXMLArray[i];
                    _mirror++;
                }

                model.ItemsPepline = _parseArray;
            }
            if (node.Attributes.GetNamedItem("layers") != null)
            {
                string _xmlStr = node.Attributes.GetNamedItem("layers").Value;
                int tempNumber = 0;
                List<int> _parseLayes = new List<int>();
                // Each character is one layer digit, and TryParse gives 0 for a non-digit, so
                // "1,2" becomes [1, 0, 2].
                foreach (char digit in _xmlStr)
                {
                    int.TryParse(digit.ToString(), out tempNumber);
                    _parseLayes.Add(tempNumber);
                }
                model.Layers = _parseLayes;
            }
            if (node.Attributes.GetNamedItem("anchorsOnField") != null) { model.AnchorsOnField = int.Parse(node.Attributes.GetNamedItem("anchorsOnField").Value); }
            // назначить действия в завичимости от набранного кол-во очков
            if (node.HasChildNodes)
            {
                // The three score sections are read only when the level element has children; then
                // each list is set, empty if its section is missing, while a childless element
                // leaves all three lists unchanged.
                XmlNode tempXmlNode = node.SelectSingleNode("onMinScore");
                List<StoryAction> _tempStorActions = new List<StoryAction>();
                if (tempXmlNode != null)
                {
                    foreach (XmlNode lalal in tempXmlNode.ChildNodes)//_oneCurrentNode
                    {
                        _tempStorActions.Add(StoryActionNodeParse(lalal));
                    }
                }
                model.OnMinScoreStoryAction = _tempStorActions;

                tempXmlNode = node.SelectSingleNode("onAverageScore");
                _tempStorActions = new List<StoryAction>();
                if (tempXmlNode != null)
                {
                    foreach (XmlNode _oneCurrentNode in tempXmlNode.ChildNodes)//_oneCurrentNode
                    {
                        _tempStorActions.Add(StoryActionNodeParse(_oneCurrentNode));
                    }
                }
                model.OnAverageScoreStoryAction = _tempStorActions;

                tempXmlNode = node.SelectSingleNode("onMaxScore");
                _tempStorActions = new List<StoryAction>();
                if (tempXmlNode != null)
                {
                    foreach (XmlNode _oneCurrentNode in tempXmlNode.ChildNodes)//_oneCurrentNode
                    {
                        _tempStorActions.Add(StoryActionNodeParse(_oneCurrentNode));
                    }
                }
                model.OnMaxScoreStoryAction = _tempStorActions;
            }

            return model;
        }

        public List<Sprite> LoadSplashImages()
        {
            List<Sprite> _splashes = new List<Sprite>();
            // Reads every file in the splash folder one level above the data path as an image;
            // returns null, not an empty list, when the folder is missing or holds no files.
            if (Directory.Exists(UnityEngine.Application.dataPath + "/../" + Singleton<ApplicationContainer>.Instance.GlobalConst.SPLASH_FOLDER_NAME))
            {
                string[] SplashFiles = Directory.GetFiles(UnityEngine.Application.dataPath + "/../" + Singleton<ApplicationContainer>.Instance.GlobalConst.SPLASH_FOLDER_NAME);
                foreach (string file in SplashFiles)
                {
                    // 1920x1080 is only the initial size, since LoadImage resizes the texture to
                    // the decoded image; each sprite is a 1920x1080 rect from the bottom-left
                    // corner with a centred pivot.
                    Texture2D SplashTexture = new Texture2D(1920, 1080);
                    using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read))
                    {
                        BinaryReader br = new BinaryReader(fs);
                        // The whole file is read into memory and decoded in a single call.
                        SplashTexture.LoadImage(br.ReadBytes((int)fs.Length));
                    }

                    _splashes.Add(Sprite.Create(SplashTexture, new Rect(0, 0, 1920, 1080), new Vector2(0.5f, 0.5f)));
                }
            }

            // Callers get null instead of an empty list when no splash image was loaded.
            if(_splashes.Count == 0)
            {
                return null;
            }
            return _splashes;
        }

        public Dictionary<string, StoryNode> ReadStoryXML(string nameXMLfile)
        {
            Dictionary<string, StoryNode> _storyNodeHash = new Dictionary<string, StoryNode>();
            // прочитать XML файл по имени nameXMLfile
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            // The resource is used without a null check, so a missing file makes m_xmlAsset null
            // and .text throws NullReferenceException.
            m_xmlDocument.LoadXml(m_xmlAsset.text);
            char sepSymphol = '_';


            XmlNode rootNode = m_xmlDocument.SelectSingleNode("story");
            foreach (XmlNode storyNode in rootNode.ChildNodes)
            {
                // Every story child needs a key attribute; without one, GetNamedItem returns null
                // and .Value throws.
                string _key = storyNode.Attributes.GetNamedItem("key").Value;
                StoryNode _oneStoryNode = new StoryNode(_key);

                List<StoryAction> _storyActions = new List<StoryAction>();
                // A story node's first child holds its actions and its last child holds its
                // choices, so a node with a single child has that element read for both.
                if (storyNode.FirstChild.HasChildNodes)
                {
                    foreach (XmlNode _oneCurrentNode in storyNode.FirstChild.ChildNodes)
                    {
                        _storyActions.Add(StoryActionNodeParse(_oneCurrentNode));
                    }
                    _oneStoryNode.AssignActions(_storyActions);
                }


                if (storyNode.LastChild.HasChildNodes)
                {
                    List<StoryChoice> _choices = new List<StoryChoice>();

                    foreach (XmlNode choiceNode in storyNode.LastChild.ChildNodes)
                    {
                        // _key is reused for the choice's own key; the story node already has its
                        // key, so this does not change it.
                        _key = choiceNode.Attributes.GetNamedItem("key").Value;
                        string _content = choiceNode.Attributes.GetNamedItem("content").Value;
                        StoryChoice choice = new StoryChoice(_key, _content);

                        // Each child of a choice is parsed as one condition; a choice with no
                        // children never calls AssignCondition.
                        if (choiceNode.HasChildNodes)
                        {
                            List<IStoryCondition> _conditions = new List<IStoryCondition>();

                            foreach (XmlNode conditionNode in choiceNode.ChildNodes)
                            {
                                _conditions.Add(StoryConditionNodeParse(conditionNode));
                            }
                            choice.AssignCondition(_conditions);
                        }

                        _choices.Add(choice);
                    }
                    _oneStoryNode.AssignChooses(_choices);
                }
                // Nodes are keyed by their ID, and a repeated ID makes Dictionary.Add throw
                // ArgumentException.
                _storyNodeHash.Add(_oneStoryNode.ID, _oneStoryNode);
            }
            return _storyNodeHash;
        }

        public Dictionary<string, IQuest> ReadQuestChainXML(string chapter, out string first)
        {
            // A chain is read from chain_<chapter> under QuestPath, so chapter 3 gives
            // QuestPath/chain_3.
            string _filePath = string.Format("{0}/chain_{1}", Singleton<ApplicationContainer>.Instance.GlobalConst.QuestPath, chapter);

            try
            {
                Dictionary<string, IQuest> _questHash = new Dictionary<string, IQuest>();

                m_xmlAsset = (TextAsset)Resources.Load(_filePath);
                m_xmlDocument.LoadXml(m_xmlAsset.text);

                XmlNode rootNode = m_xmlDocument.SelectSingleNode("chain");

                List<KeyValuePair<string, string[]>> _links = new List<KeyValuePair<string, string[]>>();

                // first returns the id of the chain's first child, the quest the chain starts
                // from.
                first = rootNode.FirstChild.Attributes.GetNamedItem("id").Value;

                // The first pass builds every quest and records its next ids. Linking waits for
                // the second pass, so a quest may point to one defined later in the file.
                foreach (XmlNode questNode in rootNode.ChildNodes)
                {
                    string _key = questNode.Attributes.GetNamedItem("id").Value;
                    QuestType _type = QuestType.Common;
                    if (questNode.Attributes.GetNamedItem("type") != null)
                    {
                        _type = (QuestType)global::System.Enum.Parse(typeof(QuestType), questNode.Attributes.GetNamedItem("type").Value);
                    }

                    // next is a comma-separated list of quest ids; without it the quest has no
                    // outgoing links.
                    string[] _tolinks = new string[0];
                    if (questNode.Attributes.GetNamedItem("next") != null)
                    {
                        _tolinks = questNode.Attributes.GetNamedItem("next").Value
                            .Split(',');
                    }

                    string[] tempNexts = new string[_tolinks.Length];
                    for (int i = 0; i < _tolinks.Length; i++)
                    {
                        tempNexts[i] = _tolinks[i];
                    }

                    _links.Add(new KeyValuePair<string, string[]>(_key, tempNexts));

                    List<IStoryCondition> _conditions = new List<IStoryCondition>();
                    // As with story nodes, a quest's first child holds its conditions and its last
                    // child holds its actions.
                    if (questNode.FirstChild.HasChildNodes)
                    {
                        foreach (XmlNode conditionNode in questNode.FirstChild.ChildNodes)
                        {
                            _conditions.Add(StoryConditionNodeParse(conditionNode));
                        }
                    }

                    List<StoryAction> _actions = new List<StoryAction>();
                    if (questNode.LastChild.HasChildNodes)
                    {
                        foreach (XmlNode actionNode in questNode.LastChild.ChildNodes)
                        {
                            _actions.Add(StoryActionNodeParse(actionNode));
                        }
                    }

                    // A repeated quest id makes Dictionary.Add throw, and the catch below rethrows
                    // that with the file path.
                    _questHash.Add(_key, new Quest(_key, _type, _conditions, _actions));
                }

                // The second pass links quests both ways: each next quest records the current
                // quest as a previous one.
                foreach (KeyValuePair<string, string[]> link in _links)
                {
                    foreach (string node in link.Value)
                    {
                        // Empty ids, such as one left by a trailing comma, are skipped; an id
                        // missing from the chain throws KeyNotFoundException, which is rethrown
                        // below with the path.
                        if (link.Key != null && link.Key != string.Empty && node != null && node != string.Empty)
                        {
                            _questHash[link.Key].AppendNext(_questHash[node]);
                            _questHash[node].AppendPrev(_questHash[link.Key]);
                        }
                    }
                }

                return _questHash;
            }
            catch (global::System.Exception ex)
            {
                // A null asset means Resources.Load found nothing, so the exception came from
                // reading .text.
                if (m_xmlAsset == null)
                    Debug.Log("File not found");

                // Any failure while reading the chain is rethrown as a plain Exception whose
                // message adds the file path.
                throw new global::System.Exception(ex.Message + " in file " + _filePath);
            }
        }

        public StoryAction StoryActionNodeParse(XmlNode node)
        {
            // type is required and must match a StoryActionType member name (Enum.Parse here is
            // case-sensitive); name and value default to empty strings.
            StoryActionType type = (StoryActionType)global::System.Enum.Parse(typeof(StoryActionType), node.Attributes.GetNamedItem("type").Value);
            string name = string.Empty;
            if (node.Attributes.GetNamedItem("name") != null)
            {
                name = node.Attributes.GetNamedItem("name").Value;
            }
            string value = string.Empty;
            if (node.Attributes.GetNamedItem("value") != null)
            {
                value = node.Attributes.GetNamedItem("value").Value;
            }
            return new StoryAction(type, name, value);
        }

        public StoryCondition StoryConditionNodeParse(XmlNode node)
        {
            // Same rules as StoryActionNodeParse, but for conditions; callers store the result as
            // an IStoryCondition.
            StoryConditionType type = (StoryConditionType)global::System.Enum.Parse(typeof(StoryConditionType), node.Attributes.GetNamedItem("type").Value);
            string name = string.Empty;
            if (node.Attributes.GetNamedItem("name") != null)
            {
               name = node.Attributes.GetNamedItem("name").Value; 
            }
            string value = string.Empty;
            if (node.Attributes.GetNamedItem("value") != null)
            {
                value = node.Attributes.GetNamedItem("value").Value;
            }
            return new StoryCondition(type, name, value);
        }

        public List<CameraActionModel> ReadCameraActionXML(string nameXMLfile)
        {
            // Returns null when the resource is missing; otherwise returns one model per child of
            // actions, where each missing attribute leaves the model's default.
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset == null)
                return null;
            m_xmlDocument.LoadXml(m_xmlAsset.text);
            XmlNode rootNode = m_xmlDocument.SelectSingleNode("actions");
            List<CameraActionModel> tempActions = new List<CameraActionModel>();
            // Enumerating the node directly walks its child nodes.
            foreach (XmlNode node in rootNode)
            {
                CameraActionModel model = new CameraActionModel();
                if (node.Attributes.GetNamedItem("ID") != null)
                {
                    model.ID = int.Parse(node.Attributes.GetNamedItem("ID").Value);
                }
                if (node.Attributes.GetNamedItem("startPostition") != null)
                {
                    string[] temp = node.Attributes.GetNamedItem("startPostition").Value.Split(',');
                    // Start positions must be whole numbers, since int.Parse throws on text such
                    // as "1.5".
                    Vector2 v = new Vector2(int.Parse(temp[0]), int.Parse(temp[1]));
                    model.CameraStartPosition = v;
                }
                if (node.Attributes.GetNamedItem("endPosition") != null)
                {
                    string[] temp = node.Attributes.GetNamedItem("endPosition").Value.Split(',');
                    // End positions are given in tenths, so "15,-20" becomes (1.5, -2.0).
                    Vector2 v = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture) / 10, float.Parse(temp[1], CultureInfo.InvariantCulture) / 10);
                    model.CameraEndPosition = v;
                }
                if (node.Attributes.GetNamedItem("duration") != null)
                {
                    // float.Parse uses the invariant culture, so "." is always the decimal
                    // separator.
                    model.CameraMoveDuration = float.Parse(node.Attributes.GetNamedItem("duration").Value, CultureInfo.InvariantCulture);
                }
                tempActions.Add(model);
            }
            return tempActions;
        }
    }
}
