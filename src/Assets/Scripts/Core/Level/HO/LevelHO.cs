/*
 * Runs one matching level: it builds the board for the level type, tracks which matching groups
 * are still on the board, scores each match and decides win or loss. Initialize subscribes
 * handlers on the shared event holder and calls StartLevel, which resets state, fills
 * m_itemsDictionary through the builders using the sprite-picking callbacks, prepares the timers
 * and raises the build-complete event that leads through the loading screen to ShowLevelBegin and,
 * on bot levels, to StartBot. Selections arrive in OnItemActive, which checks the group, animates
 * and removes matched items and updates the score; the level then ends through CheckComplete or
 * through the card-level and constraint-close events. m_itemsDictionary, keyed by pair key, is the
 * shared state read by hints, by the bot's OnHintForBot, by random movement and by the silhouette
 * and word target lists. UnloadData removes the subscriptions that Initialize adds.
 */
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.DataTools;
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
  public class LevelHO : LevelBase
  {
    /// <summary>
    /// Builder used by StartLevel for every level type except "pairs" levels that have both card
    /// spots and a bot.
    /// </summary>
    protected HO_Builder m_bilder = new HO_Builder();
    /// <summary>
    /// Used only for "pairs" levels that have both card spots and a bot; it fills the three card
    /// lists passed by reference.
    /// </summary>
    protected CardSpotBotBuilder m_cardSpotBotBuilder = new CardSpotBotBuilder();
    /// <summary>
    /// Base points per match; CalculateScore multiplies it by the combo factor.
    /// </summary>
    protected int m_scoreStep = 5;
    /// <summary>
    /// Combo multiplier, kept between 1 and 5; it grows by one per match and drops back to 1 when
    /// the 5-second combo timer runs out.
    /// </summary>
    protected int m_scoreBoneseFactor = 1;
    /// <summary>
    /// Bonus added to the win score. StartLevel sets it to BONUS_SCORE, OnHint sets it to zero and
    /// ShowHintHelp sets it back after an automatic hint.
    /// </summary>
    private int m_bonuseScore = 500;
    //tutorial
    private List<HO_Element> m_cristalForTutorial = new List<HO_Element>();
    /// <summary>
    /// Default sprite pool. InitGrop splits it into three equal thirds so a level can draw from one
    /// third only.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_listSprits = null;

    /// <summary>
    /// Sprite pool used when the level model has Word &gt; 0.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_wordsSprits = null;

    /// <summary>
    /// Color sprites stored in consecutive triples (indices 0-2, 3-5, ...); GetSprite relies on
    /// index % 3 to find the other members of a triple.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_listColorSprite = null;
    
    /// <summary>
    /// Crystal sprites; GetCristalSprite picks one at random with repeats allowed.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_spriteCristal = null;

    /// <summary>
    /// Halves stored in consecutive pairs, an even index followed by the next odd one, as
    /// GetSpriteHalves expects.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_spriteHalves = null;

    /// <summary>
    /// Homonym sprites paired the same way as the halves: even index with the next odd one.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_spriteHomonym = null;

    /// <summary>
    /// Sprite pool used when the level model has Siluet &gt; 0.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_siluets = null;

    /// <summary>
    /// Decoy sprites for color levels, drawn without repeats through m_usedFakeIndexSprites.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_fakeSpritesForColor = null;

    [SerializeField]
    private Sprite m_dinamitSprite = null;

    /// <summary>
    /// Leaf object handed to the builders, which create the leaves listed in m_listLeavs.
    /// </summary>
    [SerializeField]
    private LeavesHO m_leaves = null;

    [SerializeField]
    private GameObject m_halvesObj = null;

    /// <summary>
    /// Instantiated once, as a child of this level, by InitializeBotController.
    /// </summary>
    [SerializeField]
    private GameObject m_botControllerObject = null;

    [SerializeField]
    private GameObject m_cardObject = null;

    [SerializeField]
    private CardsController m_cardsController = null;

    /// <summary>
    /// Indexed by (int)BoxType in GetSprite, so each box type draws from its own sprite list.
    /// </summary>
    [SerializeField]
    private List<SortingListElement> m_sortingBoxSpritesList = null;

    private Dictionary<Sprite, BoxType> m_sortingBoxSprites = null;

    /// <summary>
    /// Central board state: pair key to the items of that group still on the board. A group is
    /// removed once its items are matched, so Count == 0 means every group has been found. Rebuilt
    /// by StartLevel.
    /// </summary>
    private Dictionary<int, List<LevelItem>> m_itemsDictionary = null;

    /// <summary>
    /// Decoy items filled by the builder; only RandomMoveItem reads them.
    /// </summary>
    private Dictionary<int, List<LevelItem>> m_fakeItemsDictionary = null;

    /// <summary>
    /// Sprites currently offered as silhouette targets. StartLevel sets it to null and
    /// CalculateSiluetItems rebuilds it.
    /// </summary>
    private List<Sprite> m_siluetSprite = null;

    /// <summary>
    /// Word labels currently offered as targets. OnRestart clears it so the first
    /// CalculateWordItems call starts from an empty list.
    /// </summary>
    private List<string> m_wordsList = null;

    /// <summary>
    /// The three card lists are created or emptied by RestartCardList, and the same instances are
    /// passed to the builders.
    /// </summary>
    private List<Card> m_cardsList = null;

    private List<Card> m_cardsListBot = null;

    private List<Card> m_centralCard = null;

    private List<int> m_siluetItems = null;

    /// <summary>
    /// Indices already drawn from the current source list in GetSprite, GetSpriteHalves and
    /// GetSpriteHomonym. The draw loops retry any index found here.
    /// </summary>
    private List<int> m_usedIndexSprites = null;

    /// <summary>
    /// Created only on color levels, where GetSprite draws decoys.
    /// </summary>
    private List<int> m_usedFakeIndexSprites = null;
    /// <summary>
    /// Half-open range [min, max) for grouped draws in GetSprite, set by Initialize or InitGrop.
    /// </summary>
    private int m_indexGroupMin = 0;

    private int m_indexGroupMax = 0;

    protected int m_currentScore = 0;

    /// <summary>
    /// Level timer. It counts down on timed profile modes and is read as elapsed time by
    /// WinCalculateScore on mode 0.
    /// </summary>
    protected Timer m_timer = null;

    /// <summary>
    /// Restarted on every match with a 5-second callback that resets the combo factor.
    /// </summary>
    protected Timer m_timerCombo = null;

    /// <summary>
    /// Drives the chain of random item moves on moving levels; each finished move restarts it.
    /// </summary>
    protected Timer m_timeRundomMove = null;

    /// <summary>
    /// Crystals found since the last hint reward; at 10 it grants a hint and resets to 0.
    /// </summary>
    private int m_bonuseHint = 0;

    /// <summary>
    /// Total crystals found; reported in the level data on completion.
    /// </summary>
    private int m_cristalfound = 0;

    /// <summary>
    /// Number of hints used. On "heap" levels it selects how far back in the key list the hint
    /// looks, and it is also used as a layer index.
    /// </summary>
    private int m_hintUsed = 0;

    /// <summary>
    /// Grid cells that leaves can occupy. Created only when the level has leaves, so the leaf code
    /// checks for null.
    /// </summary>
    private List<Vector2> m_gridPos = null;

    private List<LeavesHO> m_listLeavs = null;

    private BotController m_botController = null;

    private int m_playerScore = 0;

    private int m_botScore = 0;

    private bool m_hasSiluet = false;

    private bool m_hasWord = false;

    private bool m_hasCardSpot = false;

    private bool m_hasBot = false;

    private bool m_hasBoxes = false;

    private bool m_isColor = false;

    private bool m_hasFalseCard = false;

    /// <summary>
    /// Score either side must reach on bot levels: CardSpot on card levels, otherwise (PairCount -
    /// 1) / 2.
    /// </summary>
    private int m_aimScoreForBot = 0;

    /// <summary>
    /// When IsStaying is false, each silhouette or word recalculation flips this flag, so processed
    /// and skipped calls alternate.
    /// </summary>
    private bool m_contrainsCalculationBlocked = false;
    
    /// <summary>
    /// Set when the countdown expires; after that OnItemActive ignores every activation.
    /// </summary>
    private bool m_isTimeOver = false;

    private bool m_isReadyForBox = false;

    /// <summary>
    /// Item that matched but is waiting for the player to click the box of its type.
    /// </summary>
    private HO_Element m_boxLastActiveItem = null;

    /// <summary>
    /// Guards against running completion more than once; CheckComplete and OnConstrainClose test
    /// it.
    /// </summary>
    private bool m_onConpleteLaunched = false;
    private BoxType m_boxType = BoxType.Sand;

    public LevelHO()
    {
    }

    public bool IsSiluet => m_hasSiluet;
    
    public bool IsWord => m_hasWord;

    public bool IsAssociations => CurrentLevelModel.Type == "associations";

    public CardsController CardsController
    {
      get { return m_cardsController; }
    }

    public bool HasFalseCard => m_hasFalseCard;

    /// <summary>
    /// Subscriptions added here must match the removals in UnloadData. StartLevel is called last
    /// because it reads the flags and sprite ranges set below.
    /// </summary>
    public override void Initialize(LevelModel model)
    {
      base.Initialize(model);

      ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string> { "HO_Game_1", "HO_Game_2", "HO_Game_3" });

      // Every handler here is removed again in UnloadData; OnItemActive and CalculateBonuseHint
      // are also removed in OnComplete.
      ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += OnItemActive;
      ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent += CalculateBonuseHint;
      ApplicationContainer.Instance.EventHolder.OnLeavesEndDragEvent += EndDragLeaves;
      ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
      ApplicationContainer.Instance.EventHolder.OnResumTimerEvent += OnResum;
      ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
      ApplicationContainer.Instance.EventHolder.OnBombDoneEvent += RestartRandomMove;
      ApplicationContainer.Instance.EventHolder.OnCardLevelCompleteEvent += OnComplete;
      ApplicationContainer.Instance.EventHolder.OnCardLevelLoseEvent += LoseLevelBot;
      ApplicationContainer.Instance.EventHolder.OnConstraintCloseEvent += OnConstrainClose;
      ApplicationContainer.Instance.EventHolder.OnChangeImageInSiluetEvent += CalculateSiluetItems;
      ApplicationContainer.Instance.EventHolder.OnChangeStringInWordsEvent += CalculateWordItems;
      ApplicationContainer.Instance.EventHolder.OnStartBotEvent += StartBot;
      ApplicationContainer.Instance.EventHolder.OnShowAutoHintEvent += NeedShowAutoHint;
      ApplicationContainer.Instance.EventHolder.OnBoxClickEvent += BoxClick;
      ApplicationContainer.Instance.EventHolder.OnBoxEnterEvent += BoxEnter;
      CurrentLevelModel = model;
      // Each feature flag is on when its model count is positive, for example CardSpot 3 gives
      // m_hasCardSpot = true.
      m_hasSiluet = CurrentLevelModel.Siluet > 0;
      m_hasWord = CurrentLevelModel.Word > 0;
      m_hasBot = CurrentLevelModel.BotSpeed > 0;
      m_hasFalseCard = CurrentLevelModel.FalseCard > 0;
      m_hasCardSpot = CurrentLevelModel.CardSpot > 0;
      m_hasBoxes = CurrentLevelModel.Boxes.Count > 0;
      // Color, silhouette and word levels draw from their whole list. Other levels are limited to
      // one third of m_listSprits chosen by model.Groups; with 30 sprites and Groups 2 the range
      // is [10, 20).
      if (model.IsColor)
      {
        m_isColor = true;
        m_indexGroupMin = 0;
        m_indexGroupMax = m_listColorSprite.Count;
      }
      else if (m_hasSiluet)
      {
        m_indexGroupMin = 0;
        m_indexGroupMax = m_siluets.Count;
      }
      else if (m_hasWord)
      {
        m_indexGroupMin = 0;
        m_indexGroupMax = m_wordsSprits.Count;
      }
      else
      {
        InitGrop(model.Groups, m_listSprits);
      }

      m_onConpleteLaunched = false;
      // The bot's avatar is set once per Initialize; restarts keep it.
      if (m_hasBot)
      {

        ApplicationContainer.Instance.EventHolder.OnSetBotAvatar(CurrentLevelModel.BotFighter);
      }

      StartLevel();
    }

    /// <summary>
    /// Card events are unhooked first so the old cards stop reporting while the board is rebuilt.
    /// The item-destroy broadcast clears the old board before StartLevel builds a new one.
    /// </summary>
    public override void OnRestart()
    {
      if (m_cardsController != null)
      {
        m_cardsController.UnInitEvents();
      }
      
      m_onConpleteLaunched = false;
      base.OnRestart();
      ApplicationContainer.Instance.EventHolder.OnDestroyItem();
      ApplicationContainer.Instance.EventHolder.OnLevelStart(CurrentLevelModel);
      // Forces CalculateWordItems to rebuild the target words instead of reusing the last level's
      // list.
      m_wordsList = null;
      StartLevel();
    }


    /// <summary>
    /// Returns the positions the hint should point at and marks the chosen group as hinted. Using a
    /// hint sets the no-hint bonus to zero. Side effects include moving heap items to the screen
    /// edges, raising items in z, stopping moving items and moving leaves that cover the hinted
    /// positions.
    /// </summary>
    public override List<Vector2> OnHint()
    {
      m_bonuseScore = 0;
      List<Vector2> itemPos = base.OnHint();

      int iter = 0;
      int itemKey = 0;
      // Non-heap levels hint the group with the largest key. Heap levels walk the key list from
      // its end back by m_hintUsed and wrap once every key has been used: with keys [1, 2, 3],
      // m_hintUsed 0 picks 3, then 2, then 1, then back to 3.
      if (CurrentLevelModel.Type != "heap")
        itemKey = m_itemsDictionary.Keys.Max();
      else
      {
        List<int> keyList = m_itemsDictionary.Keys.ToList();
        if (keyList.Count <= m_hintUsed)
          m_hintUsed = 0;
        itemKey = keyList[keyList.Count - m_hintUsed - 1];
      }

      // Incremented after the key is chosen; the value is also used as the layer index below.
      m_hintUsed++;
      List<Vector2> attachedItems = new List<Vector2>();
      // On bot levels the hint avoids the group the bot is heading for, falling back to the
      // second-to-last key, or returning null when only one key is left.
      if (m_hasBot)
      {
        // Card-spot bot levels skip the usual marking: the first group with at least two items the
        // player can reach has their positions appended to the base list.
        if (m_hasCardSpot)
        {
          foreach (List<LevelItem> objects in m_itemsDictionary.Values)
          {
            List<LevelItem> availableItems = objects.FindAll(it => it.IsAvailableForPlayer);

            if (availableItems.Count >= 2)
            {
              foreach (LevelItem levelItem in availableItems)
              {
                itemPos.Add(levelItem.transform.position);

              }
              return itemPos;
            }
          }
          return null;
        }

        if (CurrentLevelModel.Type == "halves")
        {
          // Halves keep the whole pair in the first item, so only that item's bot-target flag is
          // checked.
          if (((HO_Halves)m_itemsDictionary[itemKey][0]).IsTargetedByBot)
          {
            if (m_itemsDictionary.Keys.Count >= 2)
            {
              List<int> keyList = m_itemsDictionary.Keys.ToList();
              itemKey = keyList[keyList.Count - 2];
            }
            else
              return null;
          }
        }
        else
        {
          // For other types, the hint falls back to the next key only when every item of the
          // chosen group is targeted by the bot.
          bool findItem = true;
          foreach (LevelItem item in m_itemsDictionary[itemKey])
          {
            if (!item.IsTargetedByBot)
            {
              findItem = false;
              break;
            }
          }
          if (findItem)
          {
            if (m_itemsDictionary.Keys.Count >= 2)
            {
              List<int> keyList = m_itemsDictionary.Keys.ToList();
              itemKey = keyList[keyList.Count - 2];
            }
            else
              return null;
          }
        }
      }
      // Halves return only the halves' own hint positions plus the box, if any; the positions from
      // base.OnHint are not part of this result.
      if (CurrentLevelModel.Type == "halves")
      {
        m_itemsDictionary[itemKey][0].IsHinted = true;
        attachedItems = ((HO_Halves)(m_itemsDictionary[itemKey][0])).GetHintPos();

        if (m_hasBoxes)
        {
          BoxType boxType = ((HO_Halves)(m_itemsDictionary[itemKey][0])).BoxType;
          // FindIndex gives the position of this item's box type in the model's box list, and that
          // index is used to ask the UI where the box is.
          int boxIndex = CurrentLevelModel.Boxes.FindIndex(item => item.Key == boxType);
          Vector2 boxPosition = ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(boxIndex);
          attachedItems.Add(boxPosition);
        }

        return attachedItems;
      }
      else if (CurrentLevelModel.Type == "bigsmall")
      {
        // Clamps the key up to the smallest key still present before the group is looked up.
        if(itemKey < m_itemsDictionary.Keys.Min())
        {
          itemKey = m_itemsDictionary.Keys.Min();

        }
        // Big and small elements report local positions here, unlike the other types below, which
        // use world positions.
        Vector2 bigPosition = (Vector2)m_itemsDictionary[itemKey].Find(it => it.CurrentType == ElementType.HoElementBig).transform.localPosition;
        Vector2 smallPosition = (Vector2)m_itemsDictionary[itemKey].Find(it => it.CurrentType == ElementType.HoElementSmol).transform.localPosition;
        itemPos.Add(bigPosition);
        itemPos.Add(smallPosition);

        if (m_hasBoxes)
        {
          BoxType boxType = m_itemsDictionary[itemKey].Find(it => it.CurrentType == ElementType.HoElementBig).BoxType;
          int boxIndex = CurrentLevelModel.Boxes.FindIndex(item => item.Key == boxType);
          Vector2 boxPosition = ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(boxIndex);
          itemPos.Add(boxPosition);
        }
      }
      else
      {
        if (itemKey < m_itemsDictionary.Keys.Min())
        {
          itemKey = m_itemsDictionary.Keys.Min();

        }
        foreach (HO_Element item in m_itemsDictionary[itemKey])
        {
          item.IsHinted = true;
          if (CurrentLevelModel.Type == "heap")
          {
            // Heap items are pulled apart: the first goes to the left screen edge and the rest to
            // the right edge. On double levels the first goes to the top-left corner and the rest
            // to the bottom-right corner. Each is moved 100 units toward the camera in z.
            Vector3 movingPos = Vector3.zero;
            if (iter == 0)
            {
              movingPos = CurrentLevelModel.IsDouble ? new Vector3(ApplicationContainer.Instance.ScrenMinPoint.x, ApplicationContainer.Instance.ScrenMaxPoint.y, item.transform.localPosition.z - 100) : new Vector3(ApplicationContainer.Instance.ScrenMinPoint.x, 0, item.transform.localPosition.z - 100);
            }
            else
            {
              movingPos = CurrentLevelModel.IsDouble ? new Vector3(ApplicationContainer.Instance.ScrenMaxPoint.x, ApplicationContainer.Instance.ScrenMinPoint.y, item.transform.localPosition.z - 100) : new Vector3(ApplicationContainer.Instance.ScrenMaxPoint.x, 0, item.transform.localPosition.z - 100);
            }
            item.MoveTo(movingPos, null, 0.4f);
            itemPos.Add(new Vector2(movingPos.x, movingPos.y));
            // Gives the heap items separate layers in the order they were moved.
            item.SetLayerIndex(iter);
            iter++;
          }
          else
          {
            itemPos.Add(new Vector2(item.transform.position.x, item.transform.position.y));
          }
          if (m_hasBoxes)
          {
            BoxType boxType = item.BoxType;
            int boxIndex = CurrentLevelModel.Boxes.FindIndex(it => it.Key == boxType);
            Vector2 boxPosition = ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(boxIndex);
            // Several items can share a box; the Contains check adds that box position only once.
            if (!itemPos.Contains(boxPosition))
            {
              itemPos.Add(boxPosition);
            }
          }
          // Items are moved 100 units toward the camera only while z is above -100, so repeated
          // hints on the same item do not push it further. For example, z 0 becomes -100, and a
          // second hint leaves it at -100.
          if ((CurrentLevelModel.Type != "heap") && (!m_hasCardSpot))
          {
            float z = item.transform.localPosition.z > -100f ? item.transform.localPosition.z - 100 : item.transform.localPosition.z;
            item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, z);

            if (CurrentLevelModel.IsMoving)
            {
              // Stops the item's random movement and passes RandomMoveItem so movement can resume.
              item.StopMove(RandomMoveItem);
            }
          }
          if (!m_hasCardSpot)
          {
            item.SetLayerIndex(m_hintUsed);
          }
        }
      }


      // Leaves within 2.5 units of any hint position are gathered. A leaf close to two hint
      // positions is gathered twice.
      if (m_listLeavs != null)
      {
        if (m_listLeavs.Count > 0)
        {
          List<LeavesHO> foundLeaves = new List<LeavesHO>();
          for (int i = 0; i < itemPos.Count; i++)
          {
            for (int j = 0; j < m_listLeavs.Count; j++)
            {
              if (Vector2.Distance(itemPos[i], new Vector2(m_listLeavs[j].gameObject.transform.position.x, m_listLeavs[j].gameObject.transform.position.y)) < 2.5f)
              {
                foundLeaves.Add(m_listLeavs[j]);
              }
            }
          }


          // Free cells are grid positions with no leaf exactly on them, minus any cell within 2.5
          // units of a hint position, so moved leaves cannot land on a hinted item again.
          List<Vector2> availableGridPos = new List<Vector2>();

          foreach (Vector2 item in m_gridPos)
          {
            LeavesHO find = m_listLeavs.Find(it => it.transform.position.x == item.x && it.transform.position.y == item.y);
            if (!find)
            {
              availableGridPos.Add(item);
            }
          }

          for (int i = 0; i < itemPos.Count; i++)
          {
            availableGridPos.RemoveAll(x => Vector2.Distance(itemPos[i], x) < 2.5f);
          }

          // Gathered leaves move in order to successive free cells over one second each; once the
          // free cells run out, the remaining leaves stay where they are.
          int iteration = 0;
          foreach (LeavesHO leaf in foundLeaves)
          {
            if (iteration < availableGridPos.Count)
            {
              Vector2 availablePos = availableGridPos[iteration];
              ApplicationContainer.Instance.AudioController.PlaySound("ho/leaves_move_" + UnityEngine.Random.Range(1, 2));
              leaf.SinusMove(new Vector3(availablePos.x, availablePos.y, leaf.transform.localPosition.z), 1f, null);
              ++iteration;
            }
            else
            {
              break;
            }
          }

        }
      }

      return itemPos;
    }

    /// <summary>
    /// Supplies the bot with its next target group, or null when none qualifies.
    /// InitializeBotController passes it to the BotController, which calls it as needed.
    /// </summary>
    public List<LevelItem> OnHintForBot()
    {
      if (m_itemsDictionary.Count == 0){
        return null;
      }
      // Card-spot levels return a pair from the first group with at least two bot-reachable items:
      // first an item only the bot can reach, then one both sides can reach. Either entry is null
      // when no item fits.
      if (m_hasCardSpot)
      {
        foreach (List<LevelItem> objects in m_itemsDictionary.Values)
        {
          List<LevelItem> availableItems = objects.FindAll(it => it.IsAvailableForBot);

          if (availableItems.Count >= 2)
          {
            LevelItem availableForPlayerItem = objects.Find(it => !it.IsAvailableForPlayer && it.IsAvailableForBot);
            LevelItem notAvailableForPlayerItem = objects.Find(it => it.IsAvailableForPlayer && it.IsAvailableForBot);
            List<LevelItem> resultForCard = new List<LevelItem>();
            resultForCard.Add(availableForPlayerItem);
            resultForCard.Add(notAvailableForPlayerItem);
            return resultForCard;
          }
        }
        return null;
      }
      // Other types start at the largest key and step back one or two keys past groups the player
      // has activated or a hint has marked, returning null when there are not enough keys to step
      // back to.
      int itemKey = m_itemsDictionary.Keys.Max();

      if (CurrentLevelModel.Type == "halves")
      {
        // A halves group counts as taken when either half is active or the pair is hinted.
        if (((HO_Halves)m_itemsDictionary[itemKey][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[itemKey][0]).IsActive_2 || m_itemsDictionary[itemKey][0].IsHinted)
        {
          if (m_itemsDictionary.Keys.Count >= 2)
          {
            List<int> keyList = m_itemsDictionary.Keys.ToList();
            itemKey = keyList[keyList.Count - 2];

            if (((HO_Halves)m_itemsDictionary[itemKey][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[itemKey][0]).IsActive_2 || m_itemsDictionary[itemKey][0].IsHinted)
            {
              if (m_itemsDictionary.Keys.Count >= 3)
              {
                itemKey = keyList[keyList.Count - 3];
              }
              else
                return null;
            }
          }
          else
            return null;
        }
      }
      else
      {
        // isBlocked records that the first choice was skipped, so the second-to-last group is
        // checked in turn.
        bool isBlocked = false;
        foreach (LevelItem item in m_itemsDictionary[itemKey])
        {
          if (item.IsActive || item.IsHinted)
          {
            if (m_itemsDictionary.Keys.Count >= 2)
            {
              List<int> keyList = m_itemsDictionary.Keys.ToList();
              itemKey = keyList[keyList.Count - 2];
              isBlocked = true;
            }
            else
            {
              return null;
            }
            break;
          }
        }
        if (isBlocked)
        {
          foreach (LevelItem item in m_itemsDictionary[itemKey])
          {
            if (item.IsActive || item.IsHinted)
            {
              if (m_itemsDictionary.Keys.Count >= 3)
              {
                List<int> keyList = m_itemsDictionary.Keys.ToList();
                itemKey = keyList[keyList.Count - 3];
                break;
              }
              else
              {
                return null;
              }
            }
          }
        }
      }

      // A copy is returned so the bot cannot change the dictionary's list.
      List<LevelItem> hintItems = new List<LevelItem>();
      foreach (LevelItem item in m_itemsDictionary[itemKey])
      {
        hintItems.Add(item);
      }
      return hintItems;
    }

    /// <summary>
    /// Raised by the constraint UI; it completes the level once the board is empty and completion
    /// has not run yet.
    /// </summary>
    private void OnConstrainClose()
    {
      if((m_itemsDictionary.Count == 0) && !m_onConpleteLaunched){
        OnComplete();
      }
    }

    /// <summary>
    /// Called after each match animation and word recalculation. Bot levels finish when either
    /// score reaches the target, with the player checked first. Other levels finish on an empty
    /// board, except card-spot and silhouette levels, which finish through the card-level-complete
    /// and constraint-close events.
    /// </summary>
    private void CheckComplete()
    {
      if(!m_onConpleteLaunched){
        if (m_hasBot)
        {
          if(m_playerScore >= m_aimScoreForBot){
            OnComplete();
          }
          if(m_botScore >= m_aimScoreForBot){
            LoseLevelBot();
          }
        }
        else
        {
          if ((m_itemsDictionary.Count == 0) && !m_hasCardSpot && !m_hasSiluet)
          {
            OnComplete();
          }
        }
      }
    }

    /// <summary>
    /// The guard is set and the item and crystal handlers are removed first, so late match
    /// callbacks cannot score or complete again. The timer is stopped before WinCalculateScore
    /// reads its current time.
    /// </summary>
    public override void OnComplete()
    {
      ApplicationContainer.Instance.AudioController.StopSound("ho/timer_end_v2");
      m_onConpleteLaunched = true;
      ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
      ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
      if (m_timer != null)
      {
        m_timer.Stop();
      }
        
      WinCalculateScore();
      m_levelData.IsBot = m_hasBot;
      if (m_hasBot)
      {
        // The bot is stopped and every selection is cleared so no further matches land after the
        // win.
        ApplicationContainer.Instance.EventHolder.OnBotStop();
        ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
      }
      base.OnComplete();
    }

    /// <summary>
    /// Resets all per-attempt state, builds the board for the model's type, prepares the timers and
    /// counters, then raises the build-complete event. Called from Initialize and OnRestart.
    /// </summary>
    protected virtual void StartLevel()
    {
      m_isTimeOver = false;
      m_contrainsCalculationBlocked = false;
      m_siluetSprite = null;
      ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen();
      m_currentScore = 0;
      // The no-hint bonus starts at full value on every attempt.
      m_bonuseScore = ApplicationContainer.Instance.GlobalConst.BONUS_SCORE;
      m_bonuseHint = 0;
      m_scoreBoneseFactor = 1;
      m_itemsDictionary = new Dictionary<int, List<LevelItem>>();
      m_fakeItemsDictionary = new Dictionary<int, List<LevelItem>>();
      m_usedIndexSprites = new List<int>();

      if (CurrentLevelModel.IsColor)
        m_usedFakeIndexSprites = new List<int>();

      // Leaf lists exist only on leaf levels; elsewhere they remain as they were, and OnHint
      // checks them for null.
      if (CurrentLevelModel.CountOfLeaves > 0)
      {
        m_gridPos = new List<Vector2>();
        m_listLeavs = new List<LeavesHO>();
      }

      RestartCardList(ref m_cardsList);
      RestartCardList(ref m_cardsListBot);
      RestartCardList(ref m_centralCard);
      
      // The board animation plays only on card-spot levels with false cards whose first-enter key
      // is not yet stored. The key is FIRST_LEVEL_ENTER + type + "_cardSpot" + the feature suffix
      // + "_falseCard", the same kind of key that ShowHintHelp stores.
      bool boardAnim = false;
      if (m_hasCardSpot && m_hasFalseCard)
      {
        string cardSpotRes = "_cardSpot";
        string needleRes = string.Empty;
        string falseCardRes = "_falseCard";

        if (m_hasSiluet)
          needleRes = "_siluet";
        else if (m_hasWord)
          needleRes = "_word";
        else if (m_isColor)
          needleRes = "_isColor";

        if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_LEVEL_ENTER + CurrentLevelModel.Type + cardSpotRes + needleRes + falseCardRes))
          boardAnim = true;
      }

      // Each type has its own builder call. The count argument is 3 only for "tripples", and 2 for
      // "pairs", "blackwhite" and "tripplespairs". A type not listed here builds nothing and
      // leaves the dictionary empty.
      switch (CurrentLevelModel.Type)
      {
        case "pairs":
          if (m_hasCardSpot && m_hasBot)
          {
            if(m_hasSiluet)
              m_cardSpotBotBuilder.BuildCardSpotBot(CurrentLevelModel, m_itemsDictionary, m_cardsController, ref m_cardsList, ref m_cardsListBot, ref m_centralCard, m_cardObject, m_levelItemObj, m_siluets);
            else
              m_cardSpotBotBuilder.BuildCardSpotBot(CurrentLevelModel, m_itemsDictionary, m_cardsController, ref m_cardsList, ref m_cardsListBot, ref m_centralCard, m_cardObject, m_levelItemObj, m_listSprits);
          }
          else
          {
            m_bilder.Build(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2, m_gridPos, m_listLeavs, m_cristalForTutorial, m_cardObject, m_cardsList, m_cardsController, boardAnim);
          }
        break;
        case "tripples":
          m_bilder.Build(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 3, m_gridPos, m_listLeavs);
          break;
        case "blackwhite":
          m_bilder.Build(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2,m_gridPos, m_listLeavs, m_cristalForTutorial, m_cardObject, m_cardsList, m_cardsController, boardAnim);
          break;
        case "heap":
          m_bilder.BuildHeap(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, GetSprite, GetCristalSprite, CurrentLevelModel.IsDouble, CurrentLevelModel.IsBlackWhite);
        break;
        case "tripplespairs":
          m_bilder.Build(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2, m_gridPos, m_listLeavs);
        break;
        case "bigsmall":
          m_bilder.BuildBigSmall(CurrentLevelModel, m_levelItemObj, transform, m_itemsDictionary, GetSprite, GetCristalSprite, CurrentLevelModel.CountOfLeaves, m_dinamitSprite, m_leaves, m_gridPos, m_listLeavs);
          break;
        case "halves":
          m_bilder.BuildHalves(CurrentLevelModel.PairCount, m_halvesObj, m_levelItemObj, transform, m_itemsDictionary, GetSpriteHalves, GetCristalSprite, CurrentLevelModel.CountOfBombs, m_dinamitSprite,  CurrentLevelModel.CountOfLeaves, m_leaves, m_gridPos, m_listLeavs);
          break;
        case "homonym":
          m_bilder.BuildHomonym(CurrentLevelModel.PairCount, m_levelItemObj, transform, m_itemsDictionary, GetSpriteHomonym, GetCristalSprite, CurrentLevelModel.CountOfBombs, m_dinamitSprite, CurrentLevelModel.CountOfLeaves, m_leaves, m_gridPos, m_listLeavs);
          break;
      }
      // Timers are reused across restarts. The time-change handler is removed here and added again
      // further down so it is never attached twice.
      if (m_timer == null)
      {
        m_timer = AddTimer();
      }
      else
      {
        m_timer.OnChangeTimEvent -= ChangeLevelTime;
        m_timer.Stop();
      }

      // An existing combo timer is stopped so a pending reset from the last attempt cannot fire.
      if(m_timerCombo == null){
        m_timerCombo = AddTimer();
      }
      else{
        m_timerCombo.Stop();
      }

      // A random-move timer is created only for moving levels, but a timer left from an earlier
      // attempt is restarted whatever the level type.
      if (m_timeRundomMove == null && CurrentLevelModel.IsMoving)
      {
        m_timeRundomMove = AddTimer();
        RandomMoveItem();
      }
      else if (m_timeRundomMove != null)
      {
        m_timeRundomMove.Stop();
        RandomMoveItem();
      }

      // On timed modes, mode 1 uses the full level time and other modes take off
      // HARD_MOD_COOFICIENT of it; Time 120 with 0.25 gives 90. Expiry calls LoseLevel and then
      // sets m_isTimeOver. An extra action is registered at 15 for the low-time warning.
      if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
      {
        float timerTime = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1 ? CurrentLevelModel.Time : CurrentLevelModel.Time - CurrentLevelModel.Time * ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT;
        m_timer.Init(timerTime, () =>
        {
          LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
          m_isTimeOver = true;
        });
        m_timer.AddOptionalAction(15, LittleTimeLeft);
      }
      else
      {
        // Mode 0 runs an untimed timer; WinCalculateScore treats its current time as time used.
        m_timer.Init();
      }

      ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore);
      if (m_hasBot)
      {
        ApplicationContainer.Instance.EventHolder.OnBotStop();
        ApplicationContainer.Instance.EventHolder.OnRestartBot();
        m_playerScore = 0;
        m_botScore = 0;
        if (CurrentLevelModel.CardSpot == 0)
        {
          // Integer division: 9 pairs give a target of 4 and 8 pairs give 3.
          m_aimScoreForBot = (CurrentLevelModel.PairCount - 1) / 2;
        }
        else
        {
          m_aimScoreForBot = CurrentLevelModel.CardSpot;
        }
      }
      // Big/small levels count remaining pairs with CalculateCount; card-spot bot levels show the
      // target score; others show the number of groups left.
      if (CurrentLevelModel.Type == "bigsmall")
      {
        ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCount());
      }
      else{
        ApplicationContainer.Instance.EventHolder.OnChangePlayerScore(m_playerScore);
        ApplicationContainer.Instance.EventHolder.OnChangeBotScore(m_botScore);
        if (m_hasCardSpot & m_hasBot)
          ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(m_aimScoreForBot);
        else
          ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(m_itemsDictionary.Count);
      }

      m_timer.OnChangeTimEvent += ChangeLevelTime;
      // Without card spots, silhouette and word levels block every item, and the first calculation
      // then unblocks only the groups offered as targets.
      if (m_hasWord || m_hasSiluet)
      {
        if (CurrentLevelModel.CardSpot == 0)
        {
          foreach (var item in m_itemsDictionary)
          {
            foreach (var levelItem in item.Value)
            {
              levelItem.IsBlocked = true;
            }
          }
          if (m_hasSiluet)
          {
            CalculateSiluetItems(null, true, -1);
          }
          else
          {
            CalculateWordItems(null, true, -1);
          }
        }
      }

      ApplicationContainer.Instance.EventHolder.OnSetActiveHoTimerModifing(false);
      // Must come last: it triggers BuildLevelComplit, which shows the loading screen and then
      // ShowLevelBegin.
      ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();
    }

    /// <summary>
    /// Creates the list on first use. Later calls destroy each card's GameObject and empty the same
    /// list instance, which the builders receive by reference.
    /// </summary>
    private void RestartCardList(ref List<Card> cardsList)
    {
      if (cardsList == null)
      {
        cardsList = new List<Card>();
      }
      else
      {
        foreach (var item in cardsList)
        {
          Destroy(item.gameObject);
        }
        cardsList.Clear();
      }
    }

    /// <summary>
    /// Keeps the silhouette target list in step with the board. With replace null it fills the list
    /// from the newest groups. Otherwise a newly reached group's sprite takes the place of replace,
    /// but only if that sprite is not shown already. Every visited group is unblocked.
    /// </summary>
    private void CalculateSiluetItems(Sprite replace, bool isFirstTime, int keyPair)
    {
      if (!m_contrainsCalculationBlocked)
      {
        List<int> keys = m_itemsDictionary.Keys.ToList();
        int updateIndex = -1;
        if (m_siluetSprite == null)
        {
          m_siluetSprite = new List<Sprite>();
        }
        // Walks the last CurrentLevelModel.Siluet keys of the dictionary, newest first. For example, 6 keys with
        // Siluet 3 visit indices 5, 4, 3. The i >= 0 guard covers dictionaries with fewer keys
        // than Siluet. Each visited group is unblocked so the player can select it.
        for (int i = keys.Count - 1; i > keys.Count - 1 - CurrentLevelModel.Siluet; i--)
        {
          if (i >= 0)
          {
            if (replace == null)
            {
              m_siluetSprite.Add(m_itemsDictionary[keys[i]][0].SpriteRenderer.sprite);
            }
            else if (!m_siluetSprite.Contains(m_itemsDictionary[keys[i]][0].SpriteRenderer.sprite))
            {
              m_siluetSprite[m_siluetSprite.IndexOf(replace)] = m_itemsDictionary[keys[i]][0].SpriteRenderer.sprite;
            }
            foreach (var item in m_itemsDictionary[keys[i]])
            {
              item.IsBlocked = false;
            }
          }
        }
        // After matches the list can hold more sprites than groups remain; the replaced sprite is
        // then dropped instead of swapped.
        if (m_siluetSprite.Count > keys.Count)
        {
          m_siluetSprite.Remove(replace);
        }

        // On big/small levels the UI is told which slot changed, but only while the group for
        // keyPair is still on the board; otherwise -1 means a full refresh.
        if (CurrentLevelModel.Type == "bigsmall" && m_itemsDictionary.ContainsKey(keyPair))
        {
          updateIndex = m_siluetSprite.IndexOf(replace);
        }
        
        ApplicationContainer.Instance.EventHolder.OnChangeSiluetItems(m_siluetSprite, isFirstTime, updateIndex);
      }
      // Without IsStaying, one call is processed, the next only flips the flag back, the one after
      // that is processed again, and so on. IsStaying keeps every call processed.
      if(CurrentLevelModel.IsStaying)
      {
        m_contrainsCalculationBlocked = false;
      }
      else
      {
        m_contrainsCalculationBlocked = !m_contrainsCalculationBlocked;
      }
    }
    /// <summary>
    /// Keeps the word target list in step with the board, like CalculateSiluetItems, and finishes
    /// with CheckComplete. A replace word that is not in the list returns at once, skipping both
    /// the block toggle and the completion check.
    /// </summary>
    private void CalculateWordItems(string replace, bool isFirstTime, int keyPair)
    {
      if (!m_contrainsCalculationBlocked)
      {
        List<int> keys = m_itemsDictionary.Keys.ToList();
        int updateIndex = -1;
        if (m_wordsList == null)
        {
          m_wordsList = new List<string>();
        }
        if (isFirstTime)
        {
          // The first fill takes the last CurrentLevelModel.Word groups. Each label is the localized
          // "Tools/<first word of the sprite name>", falling back to the raw name when no
          // translation exists.
          for (int i = keys.Count - 1; i > keys.Count - 1 - CurrentLevelModel.Word; i--)
          {
            if (i >= 0)
            {
              string imageName = m_itemsDictionary[keys[i]][0].SpriteRenderer.sprite.name.Split(' ')[0];
              string label = "Tools/" + imageName;
              string translation = LocalizationManager.GetTranslation(label);
              if (translation == null)
                translation = imageName;
              m_wordsList.Add(translation);
              foreach (var item in m_itemsDictionary[keys[i]])
              {
                item.IsBlocked = false;
              }
            }
          }
        }
        else
        {
          if(!m_wordsList.Contains(replace)){
            return;
          }
          // Scans groups from the newest key down for the first one whose translated word is not
          // already listed, swaps it in for replace and unblocks that group. If no group qualifies
          // the list is left as it was.
          int i = keys.Count - 1;
          bool isReplaced = false;
          while (!isReplaced && i >= 0)
          {
            string imageName = m_itemsDictionary[keys[i]][0].SpriteRenderer.sprite.name.Split(' ')[0];
            string label = "Tools/" + imageName;
            string translation = LocalizationManager.GetTranslation(label);
            if (m_wordsList.IndexOf(replace) != -1)
            {
              if (!m_wordsList.Contains(translation))
              {
                m_wordsList[m_wordsList.IndexOf(replace)] = translation;
                foreach (var item in m_itemsDictionary[keys[i]])
                {
                  item.IsBlocked = false;
                }
                isReplaced = true;
              }
              else
              {
                i--;
              }
            }
            else
            {
              throw new Exception(string.Format("{0} not exist", replace));
            }
          }
        }
        
        // Same trimming as for silhouettes: with fewer groups than words, the replaced word is
        // dropped.
        if (m_wordsList.Count > keys.Count)
        {
          m_wordsList.Remove(replace);
        }

        if (CurrentLevelModel.Type == "bigsmall" && m_itemsDictionary.ContainsKey(keyPair))
        {
          updateIndex = m_wordsList.IndexOf(replace);
        }
        ApplicationContainer.Instance.EventHolder.OnChangeWord(m_wordsList, isFirstTime, updateIndex);
      }
      if(CurrentLevelModel.IsStaying)
      {
        m_contrainsCalculationBlocked = false;
      }
      else
      {
        m_contrainsCalculationBlocked = !m_contrainsCalculationBlocked;
      }
      // Runs even when this call was skipped by the block flag, so completion can still be
      // detected.
      CheckComplete();
    }

    /// <summary>
    /// Selects one of three equal thirds of the list. Integer division drops the remainder: 31
    /// sprites give 10 per third, group 3 gets [20, 30), and sprite 30 is never drawn. Group values
    /// other than 2 and 3 get the first third; an empty list leaves the range unchanged.
    /// </summary>
    private void InitGrop(int group, List<Sprite> list)
    {
      if (list.Count == 0)
        return;

      int spriteCount = list.Count / 3;
      switch (group)
      {
        case 1:
          m_indexGroupMin = 0;
          m_indexGroupMax = spriteCount;
          break;
        case 2:
          m_indexGroupMin = spriteCount;
          m_indexGroupMax = spriteCount * 2;
          break;
        case 3:
          m_indexGroupMin = spriteCount * 2;
          m_indexGroupMax = spriteCount * 3;
          break;
        default:
          m_indexGroupMin = 0;
          m_indexGroupMax = spriteCount;
          break;
      }

    }

    /// <summary>
    /// Sprite callback passed to the builders. It draws an unused index from the source list that
    /// applies, checked in this order: color, silhouette, word, the box type's list, then the
    /// default pool. Decoy requests draw from the decoy list instead. Indices go into
    /// m_usedIndexSprites, which every source list shares, so an index drawn for one box type is
    /// also skipped for the others.
    /// </summary>
    private List<Sprite> GetSprite(bool hasGroup, int itemCount, bool isFake, BoxType boxType)
    {
      List<Sprite> spriteList = new List<Sprite>();
      List<Sprite> sourcelist = null;

      int randomIndex = -1;

      if (isFake)
      {
        sourcelist = m_fakeSpritesForColor;
        if (sourcelist.Count > 0)
        {
          do
          {
            randomIndex = UnityEngine.Random.Range(0, sourcelist.Count);
          } while (m_usedFakeIndexSprites.Contains(randomIndex));
        }

        m_usedFakeIndexSprites.Add(randomIndex);
        spriteList.Add(sourcelist[randomIndex]);
      }
      else
      {
        if (CurrentLevelModel.IsColor)
          sourcelist = m_listColorSprite;
        else if (m_hasSiluet)
          sourcelist = m_siluets;
        else if (m_hasWord)
          sourcelist = m_wordsSprits;
        else if (m_hasBoxes)
          sourcelist = m_sortingBoxSpritesList[(int)boxType].Sprites;
        else
          sourcelist = m_listSprits;

        if (sourcelist.Count > 0)
        {
          // Box levels ignore the group range and draw from the whole list of that box type.
          if (m_hasBoxes)
          {
            do
            {
              randomIndex = UnityEngine.Random.Range(0, sourcelist.Count);
            } while (m_usedIndexSprites.Contains(randomIndex));
          }
          else
          {
            do
            {
              // Integer Random.Range excludes its upper bound, so grouped draws fall in
              // [m_indexGroupMin, m_indexGroupMax).
              randomIndex = hasGroup ? UnityEngine.Random.Range(m_indexGroupMin, m_indexGroupMax) : UnityEngine.Random.Range(0, sourcelist.Count);
            } while (m_usedIndexSprites.Contains(randomIndex));
          }
        }

        m_usedIndexSprites.Add(randomIndex);
        spriteList.Add(sourcelist[randomIndex]);

        // Color draws return the drawn sprite plus the others of its triple, and the whole triple
        // is marked used. For example, index 7 (7 % 3 = 1) returns 7 and 8, adds 6 when itemCount
        // > 1, and marks 6, 7 and 8 used.
        if (CurrentLevelModel.IsColor)
        {
          switch (randomIndex % 3)
          {
            case 0:
              m_usedIndexSprites.Add(randomIndex + 1);
              m_usedIndexSprites.Add(randomIndex + 2);
              spriteList.Add(sourcelist[randomIndex + 1]);
              if(itemCount > 1)
                spriteList.Add(sourcelist[randomIndex + 2]);
              break;
            case 1:
              m_usedIndexSprites.Add(randomIndex + 1);
              m_usedIndexSprites.Add(randomIndex - 1);
              spriteList.Add(sourcelist[randomIndex + 1]);
              if(itemCount > 1)
                spriteList.Add(sourcelist[randomIndex - 1]);
              break;
            case 2:
              m_usedIndexSprites.Add(randomIndex - 1);
              m_usedIndexSprites.Add(randomIndex - 2);
              spriteList.Add(sourcelist[randomIndex - 2]);
              if(itemCount > 1)
                spriteList.Add(sourcelist[randomIndex - 1]);
              break;
          }
        }
      }
      return spriteList;
    }

    private Sprite GetCristalSprite()
    {
      return m_spriteCristal[UnityEngine.Random.Range(0, m_spriteCristal.Count)];
    }

    /// <summary>
    /// Decides whether the active items of one group form a match. Plain items must all be active.
    /// Big and small elements match once two different element types are active, and two of the
    /// same type do not match. A negative key never matches.
    /// </summary>
    private bool CheckItem(int key)
    {
      // Cleared at each check so a failed check never leaves box readiness set.
      m_isReadyForBox = false;
      if(key < 0){
        return false;
      }
      List<LevelItem> itemsToCheck = m_itemsDictionary[key];
      if (CurrentLevelModel.Type == "bigsmall")
      {
        // Big/small groups test only their active members; every other type tests every item in
        // the group.
        itemsToCheck = m_itemsDictionary[key].FindAll(it => ((HO_Element)it).IsActive);
      }
      bool result = false;
      // Cristal stands for "no special type seen yet". With Big then Small active the second item
      // differs and the result is true; two Bigs keep it false, and a single active element never
      // sets it.
      ElementType storedType = ElementType.Cristal;
      foreach (HO_Element item in itemsToCheck)
      {
        if (item.CurrentType == ElementType.HoElement)
        {
          if (!item.IsActive)
          {
            return false;
          }
          result = true;
        }
        else if(storedType == ElementType.Cristal)
        {
          storedType = item.CurrentType;
        }
        else if(storedType == item.CurrentType)
        {
          result = false;
        }
        else
        { 
          result = true;
        }
      }
      if(m_hasBoxes){
        m_isReadyForBox = result;
      }
      return result;
    }

    /// <summary>
    /// A player card match needs at least two items that are active and within the player's reach.
    /// </summary>
    private bool CheckItemsOnCards(int key)
    {
      List<LevelItem> itemsToCheck = m_itemsDictionary[key].FindAll(it => (it.IsActive && it.IsAvailableForPlayer));
      return (itemsToCheck.Count >= 2);
    }

    /// <summary>
    /// The bot's version counts items activated by a bot card and within the bot's reach.
    /// </summary>
    private bool CheckItemsOnCardsBot(int key)
    {
      List<LevelItem> itemsToCheck = m_itemsDictionary[key].FindAll(it => (it.IsActiveByBotCard && it.IsAvailableForBot));
      return (itemsToCheck.Count >= 2);
    }

    /// <summary>
    /// Main handler for item activation from the event holder and from BoxClick. A plain element is
    /// checked with CheckItem and, on a match, animated away, removed from the board and scored.
    /// Card-spot bot levels use the card checks further down instead. Halves remove their pair as
    /// soon as they report active.
    /// </summary>
    private void OnItemActive(LevelItem item)
    {
      if (!m_isTimeOver && item as HO_Element)
      {
        // On card levels an item whose group has already been removed is ignored.
        if (m_hasCardSpot && !m_itemsDictionary.ContainsKey(((HO_Element)item).KeyPair))
        {
          return;
        }
        // Card-spot levels with a bot are excluded here; their matches are handled by the card
        // checks below.
        if (!item.IsBlocked && (!m_hasCardSpot || !m_hasBot) && CheckItem(((HO_Element)item).KeyPair))
        {
          if (m_hasCardSpot)
          {
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
            List<LevelItem> pairItems = m_itemsDictionary[((HO_Element)item).KeyPair];
            // The item further to the right is re-parented onto its partner's parent and joined to
            // it; then the whole group is cleared and removed. The timer stops once the board is
            // empty.
            int movingIndex = pairItems[1].transform.position.x > pairItems[0].transform.position.x ? 1 : 0;
            pairItems[movingIndex].transform.SetParent(pairItems[1 - movingIndex].transform.parent);
            ((HO_Element)pairItems[movingIndex]).MatchCardItem(pairItems[1 - movingIndex].transform, true, true);
            List<LevelItem> cardItemsForRemove = new List<LevelItem>(pairItems);
            foreach (LevelItem findItem in cardItemsForRemove)
            {
              pairItems.Remove(findItem);
            }

            if (pairItems.Count == 0)
            {
              m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
            }
            if (m_itemsDictionary.Count == 0 && m_timer != null)
            {
              m_timer.Stop();
            }
          }
          else
          {
            // A box match waits for a box: the item is remembered until the player clicks a box. A
            // click on a box of the wrong type clears the remembered item and all selections. Only
            // the right box lowers its count and continues with the match.
            if (m_hasBoxes)
            {
              m_boxLastActiveItem = (HO_Element)item;
              if (((m_clickedBoxIndex < 0) || (CurrentLevelModel.Boxes[m_clickedBoxIndex].Key != item.BoxType)))
              {
                if(m_clickedBoxIndex >= 0 && CurrentLevelModel.Boxes[m_clickedBoxIndex].Key != item.BoxType)
                {
                  m_boxLastActiveItem = null;
                  ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
                }
                return;
              }
              ApplicationContainer.Instance.EventHolder.OnDecreaseBoxCount(m_clickedBoxIndex);
            }

            // Each active item flies away and calls CheckComplete when it arrives. On bot levels
            // it goes to the portrait of whoever triggered the match, on box levels to the clicked
            // box, and otherwise to 3 units below the bottom edge of the screen.
            m_boxLastActiveItem = null; 
            List<LevelItem> itemsForRemove = new List<LevelItem>();
            foreach (HO_Element itemElement in m_itemsDictionary[((HO_Element)item).KeyPair])
            {
              if (itemElement.IsActive)
              {
                if (m_hasBot)
                {
                  if(item.IsActiveByBot)
                  {
                    Vector3 botTargetPosition = ApplicationContainer.Instance.UIController.BotPortraitPosition; 
                     itemElement.MatchItem(new Vector2(botTargetPosition.x, botTargetPosition.y),null, CheckComplete);
                  }
                  else
                  {
                    Vector3 meTargetPosition = ApplicationContainer.Instance.UIController.PlayerPortraitPosition;
                    itemElement.MatchItem(new Vector2(meTargetPosition.x, meTargetPosition.y), null, CheckComplete);
                  }
                }
                else if (m_hasBoxes)
                {
                  itemElement.MatchItem((Vector2)ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(m_clickedBoxIndex), new Vector2(0.5f, 0.5f), CheckComplete);
                }
                else
                {
                  itemElement.MatchItem(new Vector2(0, ApplicationContainer.Instance.ScrenMinPoint.y - 3), null, CheckComplete);
                }
                itemsForRemove.Add(itemElement);
              }
            }

            // Removal happens after the loop because changing the list while enumerating it would
            // throw.
            foreach (LevelItem findItem in itemsForRemove)
            {
              m_itemsDictionary[((HO_Element)item).KeyPair].Remove(findItem);
            }

            if (m_itemsDictionary[((HO_Element)item).KeyPair].Count == 0)
            {
              m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
            }
          }
          CalculateScore(item);
          ApplicationContainer.Instance.AudioController.PlaySound("ho/pair_find_1");
        }else{
          // Any activation that does not match forgets the item waiting for a box.
          m_boxLastActiveItem = null;
        }

        // Card-spot bot matches: the item reachable by only one side stays in the group, and the
        // shared item is removed and joined to it. Selections are cleared, the bot is paused, the
        // cards are blocked and the matching side's score goes up.
        if (m_hasCardSpot && m_hasBot)
        {
          if (CheckItemsOnCards(((HO_Element)item).KeyPair))
          {
            LevelItem changeableItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActive && it.IsAvailableForPlayer && !it.IsAvailableForBot);
            LevelItem notChangeableItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActive && it.IsAvailableForPlayer && it.IsAvailableForBot);
            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(notChangeableItem);
            notChangeableItem.transform.SetParent(changeableItem.transform.parent);
            ((HO_Element)notChangeableItem).MatchCardItem(changeableItem.transform, false, true);
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
            ApplicationContainer.Instance.EventHolder.OnBotWait();
            ApplicationContainer.Instance.EventHolder.BlockAllCards();
            ApplicationContainer.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
          }
          if (CheckItemsOnCardsBot(((HO_Element)item).KeyPair))
          {
            LevelItem changeableItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActiveByBotCard && !it.IsAvailableForPlayer && it.IsAvailableForBot);
            LevelItem notChangeableItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActiveByBotCard && it.IsAvailableForPlayer && it.IsAvailableForBot);
            // Clearing the bot-card flag keeps the remaining item from counting toward the next
            // bot check.
            changeableItem.IsActiveByBotCard = false;
            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(notChangeableItem);
            notChangeableItem.transform.SetParent(changeableItem.transform.parent);
            ((HO_Element)notChangeableItem).MatchCardItem(changeableItem.transform, false, false);
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
            ApplicationContainer.Instance.EventHolder.OnBotWait();
            ApplicationContainer.Instance.EventHolder.BlockAllCards();
            ApplicationContainer.Instance.EventHolder.OnChangeBotScore(++m_botScore);
          }
        }
      }
      // Halves report active once the pair is complete; the group is removed and scored, and any
      // open tutorial step is closed.
      if (!m_isTimeOver && (item as HO_Halves))
      {
        if(((HO_Halves)item).IsActive)
        {
          ApplicationContainer.Instance.AudioController.PlaySound("ho/pair_find_1");
          m_itemsDictionary.Remove(((HO_Halves)item).KeyPair);
          if (ApplicationContainer.Instance.TutorialController.IsActive)
          {
            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
          }
          CalculateScore(item);
          CheckComplete();
        }
      }
    }

    /// <summary>
    /// Shows minutes and zero-padded seconds, so 125.7 becomes "2:05". The fill ratio divides by
    /// the model's full time: with Time 120 and a hard-mode timer that started at 90, the bar
    /// starts at 0.75.
    /// </summary>
    private void ChangeLevelTime(float currentTime)
    {
      ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format("{0}:{1:00}", ((int)currentTime) / 60, ((int)currentTime) % 60));
      ApplicationContainer.Instance.EventHolder.OnHoTimerFillImage(currentTime / CurrentLevelModel.Time);
    }

    /// <summary>
    /// The warning sound is stopped again in OnComplete and LoseLevel.
    /// </summary>
    private void LittleTimeLeft()
    {
      ApplicationContainer.Instance.AudioController.PlaySound("ho/timer_end_v2");
      ApplicationContainer.Instance.EventHolder.OnSetActiveHoTimerModifing(true);
    }
    /// <summary>
    /// Scores one match at the current combo factor and then raises the factor up to 5. With step
    /// 5, three quick matches add 5, 10 and 15, and from the fifth quick match on each adds 25.
    /// Every match restarts the 5-second window after which the factor returns to 1.
    /// </summary>
    private void CalculateScore(LevelItem item)
    {
      m_currentScore += m_scoreStep * m_scoreBoneseFactor;
      if(m_scoreBoneseFactor < 5){
        m_scoreBoneseFactor++;
      }
      m_timerCombo.Init(5, () => { m_scoreBoneseFactor = 1; });
      ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore);
      if (CurrentLevelModel.Type == "bigsmall")
      {
        ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCount());
      }
      else
      {
        if(!m_hasCardSpot)
          ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(m_itemsDictionary.Count);
      }
      // The match is credited to the bot when the triggering item was activated by the bot, and to
      // the player otherwise.
      if (item.IsActiveByBot)
      {
        ApplicationContainer.Instance.EventHolder.OnChangeBotScore(++m_botScore);
      }
      else
      {
        ApplicationContainer.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
      }
    }

    /// <summary>
    /// Computes the score shown on completion and the star rating. On timed modes the remaining
    /// time adds 50 points per second, or 10 for level numbers below 1: 120 points, 30.4 s left and
    /// a 500 bonus give 120 + 1520 + 500 = 2140.
    /// </summary>
    private void WinCalculateScore()
    {
      if(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
      {
        int fasterModifier = 50;
        if (CurrentLevelModel.LevelNumber < 1)
        {
          fasterModifier = 10;
        }
        m_score = m_currentScore + (int)(m_timer.CurrentTime * fasterModifier) + m_bonuseScore;
        m_scoreLevelComplete = m_score;
      }
      else
      {
        // Sorts the model's bot score list in place, highest first. Mode 0 rates stars against the
        // best bot score plus 150, while the displayed score uses the time spent, clamped to the
        // level time.
        CurrentLevelModel.BotScore.Sort(delegate(KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b)
        {
          return (b.Value - a.Value);
        });
        m_score = CurrentLevelModel.BotScore[0].Value + 150;
        int fasterModifier = 50;
        if (CurrentLevelModel.LevelNumber < 1)
        {
          fasterModifier = 10;
        }
        m_scoreLevelComplete = m_currentScore + (int)(Mathf.Clamp(CurrentLevelModel.Time - m_timer.CurrentTime, 0, CurrentLevelModel.Time) * fasterModifier) + m_bonuseScore;
      }

      // Three stars when m_score is strictly above TotalScore times the three-star constant, two
      // when it is above the two-star product, otherwise one.
      int starCount = (CurrentLevelModel.TotalScore) * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 : ((CurrentLevelModel.TotalScore) * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1);
      m_levelData.Score = m_scoreLevelComplete;
      m_levelData.CristalFound = m_cristalfound;
      m_levelData.TimeLeft = m_timer.CurrentTime;
      m_levelData.StarCount = starCount;
      m_levelData.NoHintBonuse = m_bonuseHint;
      m_levelData.BotScore = CurrentLevelModel.BotScore;
      m_levelData.LevelNumber = CurrentLevelModel.LevelNumber;
    }

    /// <summary>
    /// Called for each crystal found: every tenth crystal since the last reward grants one hint and
    /// restarts the count.
    /// </summary>
    private void CalculateBonuseHint()
    {
      ++m_bonuseHint;
      ++m_cristalfound;
      if (m_bonuseHint == 10)
      {
        ++m_hintCount;
        ApplicationContainer.Instance.AudioController.PlaySound("hint_ready");

        ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
        m_bonuseHint = 0;
      }
    }

    /// <summary>
    /// Keeps one random item moving at a time. A key is picked now, and after a 1-second timer the
    /// move starts; whenever the group is gone or the item is active, a new pick is made at once.
    /// Each finished move starts the next pick. The chain stops only when the board is empty or the
    /// timer is stopped elsewhere.
    /// </summary>
    private void RandomMoveItem()
    {
      if (m_itemsDictionary.Count == 0)
        return;
      // Keys between the minimum and maximum may already be gone; the timer callback checks for
      // that and picks again.
      int randomKey = UnityEngine.Random.Range(m_itemsDictionary.Keys.Min(), m_itemsDictionary.Keys.Max());
      int fakeRandomKey = -1;
      if (m_fakeItemsDictionary.Count > 0)
      {
        fakeRandomKey = UnityEngine.Random.Range(m_fakeItemsDictionary.Keys.Min(), m_fakeItemsDictionary.Keys.Max());
      }
      if (CurrentLevelModel.Type == "halves")
      {
        m_timeRundomMove.Init(1f, () =>
        {
          int randomHalf = UnityEngine.Random.Range(0, 2);
          // A half that is already active is not moved; a new pick is made instead.
          if (!m_itemsDictionary.ContainsKey(randomKey) || (randomHalf == 0 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_1 || randomHalf == 1 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_2))
          {
            m_timeRundomMove.Stop();
            RandomMoveItem();
            return;
          }
          ((HO_Halves)m_itemsDictionary[randomKey][0]).OnRandomMove(randomHalf, () =>
          {

            m_timeRundomMove.Stop();
            RandomMoveItem();
          });
        });
      }
      else
      {
        m_timeRundomMove.Init(1f, () =>
         {
           if (!m_itemsDictionary.ContainsKey(randomKey))
           {
             m_timeRundomMove.Stop();
             RandomMoveItem();
             return;
           }
           // With decoys present, an odd random number moves a real item and an even one moves a
           // decoy.
           int randomObj = UnityEngine.Random.Range(0, 65536);//0xFFFF
          int rundomIndex = UnityEngine.Random.Range(0, m_itemsDictionary[randomKey].Count);
           int fakeRandomIndex = -1;
           HO_Element moveItem = null;
           if (m_fakeItemsDictionary.Count > 0)
           {
             fakeRandomIndex = UnityEngine.Random.Range(0, m_fakeItemsDictionary[fakeRandomKey].Count);
             moveItem = randomObj % 2 != 0 ? (HO_Element)m_itemsDictionary[randomKey][rundomIndex] : (HO_Element)m_fakeItemsDictionary[fakeRandomKey][fakeRandomIndex];
           }
           else
           {
             moveItem = (HO_Element)m_itemsDictionary[randomKey][rundomIndex];
           }

           // The target is a random point at least 1 unit inside the screen edges, at the item's
           // current z.
           Vector3 screnMaxPoint = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1, ApplicationContainer.Instance.ScrenMaxPoint.x - 1), UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1, ApplicationContainer.Instance.ScrenMaxPoint.y - 1), moveItem.transform.localPosition.z);
           if (moveItem.IsActive)
           {
             m_timeRundomMove.Stop();
             RandomMoveItem();
             return;
           }
           moveItem.MoveTo(screnMaxPoint, () =>
           {

             m_timeRundomMove.Stop();
             RandomMoveItem();
           }, 1f);
         });
      }
    }

    /// <summary>
    /// Snaps a dropped leaf to the nearest grid cell that has no leaf exactly on it. The starting
    /// distance of 1000 lets any closer cell win; with no free cell the drop position is returned
    /// unchanged.
    /// </summary>
    private Vector2 EndDragLeaves(Vector2 pos)
    {
      float dist = 1000;
      Vector2 resultPos = pos;
      foreach (Vector2 item in m_gridPos)
      {
        if (Vector2.Distance(item, pos) < dist)
        {
          LeavesHO find = m_listLeavs.Find(it => it.transform.position.x == item.x && it.transform.position.y == item.y);
          if (!find)
          {
            dist = Vector2.Distance(item, pos);
            resultPos = item;
          }
        }
      }

      return resultPos;
    }

    /// <summary>
    /// Mirrors every subscription made in Initialize; a handler left attached would keep firing
    /// into an unloaded level.
    /// </summary>
    public override void UnloadData()
    {
      ApplicationContainer.Instance.EventHolder.OnDestroyItem();
      ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
      ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
      ApplicationContainer.Instance.EventHolder.OnLeavesEndDragEvent -= EndDragLeaves;
      ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
      ApplicationContainer.Instance.EventHolder.OnResumTimerEvent -= OnResum;
      ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
      ApplicationContainer.Instance.EventHolder.OnBombDoneEvent -= RestartRandomMove;
      ApplicationContainer.Instance.EventHolder.OnCardLevelCompleteEvent -= OnComplete;
      ApplicationContainer.Instance.EventHolder.OnCardLevelLoseEvent -= LoseLevelBot;
      ApplicationContainer.Instance.EventHolder.OnConstraintCloseEvent -= OnConstrainClose;
      ApplicationContainer.Instance.EventHolder.OnChangeImageInSiluetEvent -= CalculateSiluetItems;
      ApplicationContainer.Instance.EventHolder.OnChangeStringInWordsEvent -= CalculateWordItems;
      ApplicationContainer.Instance.EventHolder.OnStartBotEvent -= StartBot;
      ApplicationContainer.Instance.EventHolder.OnShowAutoHintEvent -= NeedShowAutoHint;
      ApplicationContainer.Instance.EventHolder.OnBoxClickEvent -= BoxClick;
      ApplicationContainer.Instance.EventHolder.OnBoxEnterEvent -= BoxEnter;
      if (m_cardsController != null)
      {
        m_cardsController.DestroyMagicAnimation();
      }
      ApplicationContainer.Instance.EventHolder.OnSetActiveHoTimerModifing(false);
      base.UnloadData();
    }

    /// <summary>
    /// Draws an unused half and its partner: an even index pairs with the next one and an odd index
    /// with the one before, so 5 returns 5 and 4. Both indices are marked used.
    /// </summary>
    private List<Sprite> GetSpriteHalves()
    {
      List<Sprite> spriteList = new List<Sprite>();
      int randomIndex = -1;
      if (m_spriteHalves.Count > 0)
      {
        do
        {
          randomIndex = UnityEngine.Random.Range(0, m_spriteHalves.Count);
        } while (m_usedIndexSprites.Contains(randomIndex));
      }
      m_usedIndexSprites.Add(randomIndex);

      spriteList.Add(m_spriteHalves[randomIndex]);
      if (randomIndex % 2 == 0)
      {
        spriteList.Add(m_spriteHalves[randomIndex + 1]);
        m_usedIndexSprites.Add(randomIndex + 1);
      }
      else
      {
        spriteList.Add(m_spriteHalves[randomIndex - 1]);
        m_usedIndexSprites.Add(randomIndex - 1);
      }
      return spriteList;
    }

    /// <summary>
    /// Same pairing as GetSpriteHalves, applied to the homonym sprites.
    /// </summary>
    private List<Sprite> GetSpriteHomonym()
    {
      List<Sprite> spriteList = new List<Sprite>();
      int randomIndex = -1;
      if (m_spriteHomonym.Count > 0)
      {
        do
        {
          randomIndex = UnityEngine.Random.Range(0, m_spriteHomonym.Count);
        } while (m_usedIndexSprites.Contains(randomIndex));
      }
      m_usedIndexSprites.Add(randomIndex);

      spriteList.Add(m_spriteHomonym[randomIndex]);
      if (randomIndex % 2 == 0)
      {
        spriteList.Add(m_spriteHomonym[randomIndex + 1]);
        m_usedIndexSprites.Add(randomIndex + 1);
      }
      else
      {
        spriteList.Add(m_spriteHomonym[randomIndex - 1]);
        m_usedIndexSprites.Add(randomIndex - 1);
      }
      return spriteList;
    }

    /// <summary>
    /// Stops the timer while the intro panel is shown. The panel gets "bot" plus the bot fighter on
    /// bot levels, or otherwise the level type plus one tag per active feature.
    /// </summary>
    private void ShowLevelBegin()
    {
      if(m_timer != null)
        m_timer.Stop();
      List<string> forces = new List<string>();
      string type = string.Empty;
      if (m_hasBot)
      {
        type = "bot";
        forces.Add(CurrentLevelModel.BotFighter.ToString());
      }
      else
      {
        type = CurrentLevelModel.Type;
        if (CurrentLevelModel.IsBlackWhite)
        {
          forces.Add("isBW");
        }
        if (CurrentLevelModel.IsDouble)
        {
          forces.Add("isDouble");
        }
        if (CurrentLevelModel.CountOfBombs > 0)
        {
          forces.Add("isBomb");
        }
        if (CurrentLevelModel.CountOfLeaves > 0)
        {
          forces.Add("isLeaves");
        }
        if (CurrentLevelModel.IsColor)
        {
          forces.Add("isColor");
        }
        if (CurrentLevelModel.IsMoving)
        {
          forces.Add("isMoving");
        }
        if (CurrentLevelModel.IsStaying)
        {
          forces.Add("isStaying");
        }
        if (CurrentLevelModel.CardSpot > 0)
        {
          forces.Add("isCard");
        }
        if (CurrentLevelModel.Boxes.Count > 0)
        {
          forces.Add("isBoxes");
        }
        if (CurrentLevelModel.Siluet > 0)
        {
          forces.Add("isSiluet");
        }
        if (CurrentLevelModel.Word > 0)
        {
          forces.Add("isWord");
        }
      }

      // When the panel closes, bot levels start the battle animation, and the timer resumes later
      // in StartBot. Other levels resume the timer now and then either deal the first card or show
      // the first-visit hint.
      ApplicationContainer.Instance.EventHolder.OnShowLevelBegin(type, forces, () => 
      {
        if (m_hasBot){
          ApplicationContainer.Instance.EventHolder.ShowBattleAnimation();
        }else{
          m_timer.Resume();
        }
        if(m_hasCardSpot && !m_hasBot){
          m_cardsController.ShiftFirstCard();
        }
        else if (!m_hasBot)
        {
          ShowHintHelp(CurrentLevelModel.Type);
        }
        
      });
    }

    /// <summary>
    /// Scales the bot to the chosen difficulty on mode 0. Speed is multiplied by the overall and
    /// per-level coefficients. The wait time grows by the shortfall of each coefficient below 1: a
    /// wait of 2 with overall 0.8 and wait coefficient 0.9 gives 2 + 0.4 + 0.2 = 2.6. Other modes
    /// use the raw model values.
    /// </summary>
    private void StartBot()
    {
      float overAllBotCoefecent = 1.0f;
      float botSpeedCoefficient = 1;
      float botWaitCoefficient = 1;

      if(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
      {
        overAllBotCoefecent = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.VSDifficulty;
        botSpeedCoefficient = CurrentLevelModel.BotSpeedCoef;
        botWaitCoefficient = CurrentLevelModel.BotWaitCoef;
        Debug.Log("overall "+overAllBotCoefecent);
        Debug.Log("botspeed " + botSpeedCoefficient);
        Debug.Log("botwait " + botWaitCoefficient);
      }

      InitializeBotController(CurrentLevelModel.BotSpeed * overAllBotCoefecent * botSpeedCoefficient, CurrentLevelModel.BotWaitTime + ((CurrentLevelModel.BotWaitTime * (1 - overAllBotCoefecent)) + (CurrentLevelModel.BotWaitTime * (1 - botWaitCoefficient))));
      m_timer.Resume();
      if (m_hasCardSpot){
        m_cardsController.ShiftFirstCardBot();
      }
      else
      {
        ShowHintHelp(CurrentLevelModel.Type);
      }
    }

    /// <summary>
    /// The controller is created once and reused by later restarts; both paths hand it OnHintForBot
    /// as its source of targets.
    /// </summary>
    private void InitializeBotController(float botSpeed, float botWaitTime)
    {
      Debug.Log("READY SPEED "+botSpeed);
      Debug.Log("READY TIME "+botWaitTime);
      if(m_botController == null){
        m_botController = Instantiate(m_botControllerObject, this.transform).GetComponent<BotController>();
        m_botController.Initialize(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
      } else{
        m_botController.RestartBot(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
      }
    }

    /// <summary>
    /// Stops the warning sound and the timer. On mode 0 bot levels a message dialog is shown and
    /// then the difficulty choice, and the base call gets an empty message because the lambda
    /// clears the captured variable.
    /// </summary>
    protected override void LoseLevel(string message)
    {
      ApplicationContainer.Instance.AudioController.StopSound("ho/timer_end_v2");
      if (m_timer != null)
      {
        m_timer.Stop();
      }
      if (m_hasBot)
      {
        ApplicationContainer.Instance.EventHolder.OnBotStop();
        if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
        {
          ApplicationContainer.Instance.UIController.ShowMessageDialog(message, () =>
          {
            message = string.Empty;
            ApplicationContainer.Instance.UIController.ShowBotDifficulty(CurrentLevelModel, () =>
            {
              base.LoseLevel(message);
            });
          });
        }
        else
        {
          base.LoseLevel(message);
        }
      }
      else
      {
        base.LoseLevel(message);
      }
    }

    private void LoseLevelBot()
    {
      LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
    }

    /// <summary>
    /// Remaining pairs on big/small levels: each group adds half its size, rounded down, so groups
    /// of 2 and 3 items give 1 + 1 = 2.
    /// </summary>
    private int CalculateCount()
    {
      int count = 0;
      foreach (var item in m_itemsDictionary)
      {
        count += item.Value.Count / 2;
      }
      return count;
    }

    /// <summary>
    /// Shows the first tutorial step whose key is not yet stored, in the order 3, 10, 11, 12. Steps
    /// 3 and 11 point at the group with the largest key, step 12 at the last tutorial crystal, and
    /// step 10 has no target. Once all are stored, the timer resumes.
    /// </summary>
    private void TutorialStep()
    {
      if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3))
      {
        List<GameObject> objForTutorial = new List<GameObject>();
        foreach (var item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
        {
          objForTutorial.Add(item.gameObject);
        }
        TutorialData tutorialData = new TutorialData()
        {
          objects = objForTutorial.ToArray(),
          Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
          Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 3)) },
          Step = 3,
          IsArrow = true
        };
        ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3, 1);
      }
      else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10))
      {
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10, 1);
        ApplicationContainer.Instance.EventHolder.OnCloseStep();
        ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
        TutorialData tutorialData = new TutorialData()
        {
          objects = null,
          Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
          Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 10)) },
          Step = 10,
          IsArrow = true
        };
        ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
      }
      else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11))
      {
        ApplicationContainer.Instance.EventHolder.OnCloseStep();
        ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
        List<GameObject> objForTutorial = new List<GameObject>();
        foreach (var item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
        {
          objForTutorial.Add(item.gameObject);
        }
        TutorialData tutorialData = new TutorialData()
        {
          objects = objForTutorial.ToArray(),
          Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
          Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 11)) },
          Step = 11,
          IsArrow = true
        };
        ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11, 1);
      }
      else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12))
      {
        ApplicationContainer.Instance.EventHolder.OnCloseStep();
        ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
        List<GameObject> objForTutorial = new List<GameObject>();
        objForTutorial.Add(m_cristalForTutorial[m_cristalForTutorial.Count - 1].gameObject);
        TutorialData tutorialData = new TutorialData()
        {
          objects = objForTutorial.ToArray(),
          Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
          Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 12)) },
          Step = 12,
          IsArrow = true
        };
        ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
      }
      else
      {
        m_timer.Resume();
      }
    }

    /// <summary>
    /// Handler for the build-complete event raised at the end of StartLevel; without a loading
    /// screen ShowLevelBegin is not reached from here.
    /// </summary>
    private void BuildLevelComplit()
    {
      if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
      {
        ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(() =>
       {
         ShowLevelBegin();
       });
      }
    }

    private void OnResum()
    {
      m_timer.Resume();
    }

    private void NeedShowAutoHint()
    {
      ShowHintHelp(CurrentLevelModel.Type);
    }

    /// <summary>
    /// Shows an automatic hint the first time a player meets this combination of features. The key
    /// adds "_cardSpot", "_bot" or "_hasBoxes", then "_siluet" or "_isColor", then a suffix;
    /// "_falseCard" replaces the "_bot" suffix of card-spot bot levels.
    /// </summary>
    private void ShowHintHelp(string type)
    {
      string cardSpotRes = string.Empty;
      string needleRes = string.Empty;
      string suffixRes = string.Empty;
      if (m_hasCardSpot)
      {
        cardSpotRes = "_cardSpot";
        if(m_hasBot){
          suffixRes = "_bot";
        }
      }
      else if(m_hasBot){
        cardSpotRes = "_bot";
      }
      else if (m_hasBoxes)
      {
        cardSpotRes = "_hasBoxes";
      }

      if (m_hasSiluet)
        needleRes = "_siluet";
      else if (m_isColor)
        needleRes = "_isColor";

      if (m_hasFalseCard)
      {
        suffixRes = "_falseCard";
      }
      if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + cardSpotRes + needleRes + suffixRes))
      {
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + cardSpotRes + needleRes + suffixRes, 1);
        // A hint is added before the click event so the automatic hint does not use up one of the
        // player's own. The bonus is then restored so it is not left at zero the way OnHint leaves
        // it.
        ++m_hintCount;
        ApplicationContainer.Instance.EventHolder.OnHintButtonClick();
        m_bonuseScore = ApplicationContainer.Instance.GlobalConst.BONUS_SCORE;
      }
    }

    /// <summary>
    /// Called after a bomb finishes; it restarts the movement chain the same way StartLevel does.
    /// </summary>
    private void RestartRandomMove()
    {
      if (m_timeRundomMove == null && CurrentLevelModel.IsMoving)
      {
        m_timeRundomMove = AddTimer();
        RandomMoveItem();
      }
      else if (m_timeRundomMove != null)
      {
        m_timeRundomMove.Stop();
        RandomMoveItem();
      }
    }

    /// <summary>
    /// Index of the box last clicked with an item waiting, or -1; OnItemActive compares its box
    /// type with the item's.
    /// </summary>
    private int m_clickedBoxIndex = -1;
    private int m_enteredBoxIndex = -1;

    /// <summary>
    /// With an item waiting, a click stores the box and runs OnItemActive again for that item. A
    /// click with nothing waiting clears every selection, and a negative index only stores -1.
    /// </summary>
    private void BoxClick(int boxIndex)
    {
      if (((boxIndex >= 0) && (m_boxLastActiveItem != null)))
      {
        m_clickedBoxIndex = boxIndex;
        OnItemActive(m_boxLastActiveItem);
      }else if(boxIndex >= 0){
        ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
      }else{
        m_clickedBoxIndex = boxIndex;
      }
    }

    private void BoxEnter(int boxIndex)
    {
      m_enteredBoxIndex = -1;
    }
  }
}
