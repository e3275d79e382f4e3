/*
 * Shows the end-of-level window. SetData must run before Show, because it stores the level data,
 * works out the player's rank among the bots and builds the leaderboard rows that Show and the
 * later animations read. Show chains the scale-in, star, score-count and button animations through
 * completion callbacks. For non-bot levels it ends with PlayerPortraitMove, which lifts a copy of
 * the player's card from the end of the board, carries it past the bots it beat and drops it into
 * its slot. OnOkButtonClick closes the window, destroys the rows and may start a tutorial step,
 * while the scroll arrows and drag scrolling stay locked until the animations finish.
 */
using Screen = UnityEngine.Screen;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelComplete
{
  public class LevelComplete : ObjectWindow
  {
    [SerializeField] private GameObject m_window;

    [SerializeField] private GameObject m_objectHo;
    [SerializeField] private GameObject m_objectM3;
    [SerializeField] private GameObject m_objectPlayers;
    [SerializeField] private GameObject m_playerObject;

    [SerializeField] private Button m_buttonOk;

    [SerializeField] private Image m_hummerCount;

    [SerializeField] private ScrollRect m_leaderBord;

    [SerializeField] private Text m_levelNumber;
    [SerializeField] private Text m_levelScore;
    /// <summary>
    /// Star images are indexed by the animation in Show: 0, 1 and 2 for normal levels and 3, 4 and
    /// 2 for bonus levels, so the list needs at least five entries.
    /// </summary>
    [SerializeField] private List<Image> m_starts;
    [SerializeField] private TextMeshProUGUI m_victoryText;

    [SerializeField] private RectTransform m_playersContent;
    [SerializeField] private GameObject m_leftScroll;
    [SerializeField] private GameObject m_rightScroll;

    private LevelData m_currentLevelData;
    private float m_portraitWidth;
    private float m_portraitHeight;
    private float m_score;
    /// <summary>
    /// Number of bots with a higher score than the player. It is both the player's 0-based rank and
    /// the row index where the player's slot is inserted, and it equals m_botsCount when every bot
    /// scored more.
    /// </summary>
    private int m_playerPlace;
    /// <summary>
    /// Player row inside the board at the player's rank. It is created with zero width and widened
    /// when the flying card lands.
    /// </summary>
    private RectTransform m_placeholder;
    private PlayerInRating m_placeholderRaiting;
    /// <summary>
    /// Player row appended after all bots, where the player's card first appears before it moves to
    /// its rank.
    /// </summary>
    private RectTransform m_lastPlaceholder;
    private PlayerInRating m_lastPlaceholderRaiting;
    /// <summary>
    /// Temporary player card parented outside the scrolling content. MovePlayer moves it, and it is
    /// destroyed once it lands.
    /// </summary>
    private RectTransform m_flyingPlayer;
    private PlayerInRating m_flyingPlayerRating;
    private Animator m_animator;
    private Coroutine m_scrollPlayerCoroutine;
    /// <summary>
    /// Bot rows in board order; index i matches data.BotScore[i] and m_playersInRating[i].
    /// </summary>
    private List<Transform> m_botTransforms;
    private List<PlayerInRating> m_playersInRating;
    private bool m_isScrollActive;

    /// <summary>
    /// World-space lift added to the flying card while it travels above the row.
    /// </summary>
    [SerializeField] private Vector3 m_upperShift = new Vector3(0f, 0.8f, 0f);
    [SerializeField] private Vector3 m_lowerShift = new Vector3(0f, -0.4f, 0f);
    /// <summary>
    /// Reset value for the window's localPosition in SetData and OnOkButtonClick;
    /// PlayerPortraitMove fills m_middlePosition and m_endPosition.
    /// </summary>
    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_middlePosition = Vector3.zero;
    private Vector3 m_endPosition = Vector3.zero;
    private int m_botsCount;
    private List<BotData> m_botData;

    private class BotData
    {
      public Sprite avatar;
      public string name;
    }

    public override void Initialize()
    {
      base.Initialize();

      // Portrait size scales with screen height relative to the base height. With a base of 1080
      // and a 720-pixel-high screen the cards are 200 wide and about 267 high.
      m_portraitWidth = 300f * Screen.height / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
      m_portraitHeight = 400f * Screen.height / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;

      // Hidden-object levels show the HO block. Otherwise the M3 block appears only once the game
      // state holds the tutorial key at offset 114, and until then the HO block is shown instead.
      if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.HiddenObject)
      {
        m_objectHo.SetActive(true);
        m_objectM3.SetActive(false);
      }
      else
      {       
        m_objectHo.SetActive(false);
        if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
        {
          m_objectM3.SetActive(true);
        }
        else
        {
          m_objectM3.SetActive(false);
          m_objectHo.SetActive(true);
        }
      }

    }

    public void OnOkButtonClick()
    {
      Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
      Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
      Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
      transform.localPosition = m_startPos;
      // Destroy is deferred to the end of the frame, so childCount stays the same during this loop
      // and every row is removed.
      for (int i = 0; i < m_playersContent.childCount; i++)
      {
        Destroy(m_playersContent.GetChild(i).gameObject);
      }
      // The scroll resets to the right end, where the player's card starts the next time the
      // window is shown.
      m_leaderBord.horizontalNormalizedPosition = 1f;
      LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
      m_botTransforms = null;
      m_playersInRating = null;
      // Follow-up guidance for level numbers 0, 1 and 2, each shown only while the completed-level
      // count is still below the given limit.
      if (m_currentLevelData.LevelNumber == 0 && Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 2)
      {
        Singleton<ApplicationContainer>.Instance.EventHolder.ShowDialog("002_photoFound");
      }
      else if (m_currentLevelData.LevelNumber == 1 && Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 3)
      {
        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Quest, false);
      }
      else if (m_currentLevelData.LevelNumber == 2 && Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 4)
      {
        int i = 156;
        Debug.Log("call step " + i);
        var data = new TutorialData
        {
          NeedOkBtn = false,
          Step = i,
          Texts = new List<string>
          {
            LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", i))
          },
          IsHidPanel = true
        };
        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
      }
    }

    public void SetData(LevelData data)
    {
      transform.localPosition = m_startPos;
      m_currentLevelData = data;
      HidStars();
      // LevelNumber is 0-based, so the label shows it plus one.
      m_levelNumber.text = "Level " + (data.LevelNumber + 1);
      m_levelScore.text = "0";
      m_score = data.Score;
      m_playerPlace = 0;
      m_botsCount = data.BotScore.Count;
      if (m_currentLevelData.IsBot)
      {
        m_objectPlayers.SetActive(false);
      }
      else
      {
        m_objectPlayers.SetActive(true);
        // Scans from the last bot down and stops at the highest index whose score beats the
        // player's truncated score. For example, bot scores 900, 700 and 500 with a player score
        // of 600 give place 2; with no such bot the place stays 0.
        for (int i = m_botsCount - 1; i >= 0; i--)
        {
          if ((int)m_score < data.BotScore[i].Value)
          {
            m_playerPlace = i + 1;
            break;
          }
        }

        m_botTransforms = new List<Transform>();
        m_playersInRating = new List<PlayerInRating>();
        m_botData = new List<BotData>();

        // Avatars and names are taken in index order and shuffled below. Scores stay on their
        // index, so only the face and name shown with each score is randomized.
        for (int i = 0; i < m_botsCount; i++)
        {
          BotData bot = new BotData();
          bot.avatar = Singleton<ApplicationContainer>.Instance.UIController.BotAvatars[i];
          bot.name = Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_NAMES[data.BotScore[i].Key.ToString()];
          m_botData.Add(bot);
        }

        int randomIndex = 0;
        // Swaps each entry with an entry at a random index, which may be itself.
        for (int i = 0; i < m_botData.Count; i++)
        {
          randomIndex = Random.Range(0, m_botData.Count);
          var tempBot = m_botData[i];
          m_botData[i] = new BotData();
          m_botData[i] = m_botData[randomIndex];
          m_botData[randomIndex] = new BotData();
          m_botData[randomIndex] = tempBot;
        }

        for (int i = 0; i < m_botsCount; i++)
        {
          PlayerInRating playerInRating = null;
          RectTransform player = null;

          // The player's slot goes before the bot at the player's rank. It starts at zero width
          // and inactive, so at first the board looks as if the player is not in it; when the
          // place equals the bot count, no such slot is made.
          if (i == m_playerPlace)
          {
            CreatePlayerInRaiting(
              Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
              Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_NAME,
              out m_placeholderRaiting,
              out m_placeholder,
              m_playersContent,
              (int)m_score,
              m_playerPlace + 1,
              false,
              1.1f,
              new Vector2(0f, m_portraitHeight)
            );
          }

          CreatePlayerInRaiting(
            m_botData[i].avatar,
            m_botData[i].name,
            out playerInRating,
            out player,
            m_playersContent,
            data.BotScore[i].Value,
            i + 1,
            true,
            1f,
            new Vector2(m_portraitWidth, m_portraitHeight)
          );

          // Only bot rows are stored, so list indexes match bot indexes rather than board
          // positions.
          m_playersInRating.Add(playerInRating);
          m_botTransforms.Add(player);
        }

        // Full-size player card after every bot, with place m_botsCount + 1; the flight animation
        // starts from here.
        CreatePlayerInRaiting(
          Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
          Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_NAME,
          out m_lastPlaceholderRaiting,
          out m_lastPlaceholder,
          m_playersContent,
          (int)m_score,
          m_botsCount + 1,
          true,
          1.1f,
          new Vector2(m_portraitWidth, m_portraitHeight)
        );

        // Rebuilds now so the row positions that PlayerPortraitMove reads are current.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
      }

    }

    public override void Show()
    {
      base.Show();
      if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
      {
        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
      }

      Image star1 = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.Star_1;
      Image star2 = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.Star_2;
      Image star3 = Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.Star_3;

      if (m_currentLevelData.IsBot)
      {
        m_victoryText.gameObject.SetActive(true);
        m_objectPlayers.SetActive(false);
      }
      else
      {
        m_victoryText.gameObject.SetActive(false);
        m_objectPlayers.SetActive(true);
      }
      Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
      Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_plashka");
      ActivateScroll(false);
      // The board is hidden here whatever the branch above chose. It is revealed only after the
      // score count, and only on non-bot levels.
      m_objectPlayers.SetActive(false);
      m_buttonOk.interactable = false;
      m_window.transform.localScale = new Vector3(0f, 0f, 1f);
      m_buttonOk.gameObject.SetActive(false);

      // Everything after the scale-in, including the score count and the OK button, starts only
      // when StarCount is above zero.
      ScaleTo(m_window.transform, Vector3.one, 1f, () =>
      {
        if (m_currentLevelData.StarCount > 0)
        {
          if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_currentLevelData.LevelNumber, m_currentLevelData.ChapterID, ProgresType.HiddenObject).Type == "bonuse")
          {
            m_starts[3].gameObject.SetActive(true);
            m_starts[3].transform.localScale = new Vector3(0f, 0f, 1f);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star1");
            ScaleTo(m_starts[3].transform, new Vector3(-1f, 1f, 1f), 0.5f, () =>
            {
              if (m_currentLevelData.StarCount > 1)
              {
                m_starts[4].gameObject.SetActive(true);
                m_starts[4].transform.localScale = new Vector3(0f, 0f, 1f);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star2");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star1, true, true, false);
                ScaleTo(m_starts[4].transform, Vector3.one, 0.5f, () =>
                {
                  if (m_currentLevelData.StarCount > 2)
                  {
                    m_starts[2].gameObject.SetActive(true);
                    m_starts[2].transform.localScale = new Vector3(0f, 0f, 1f);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star3");
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star2, true, true, false);
                    ScaleTo(m_starts[2].transform, Vector3.one, 0.5f, () =>
                    {
                      Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star3, true, true, true);
                    });
                  }
                });
              }
            });
          }
          else
          {
            m_starts[0].gameObject.SetActive(true);
            m_starts[0].transform.localScale = new Vector3(0f, 0f, 1f);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star1");
            ScaleTo(m_starts[0].transform, Vector3.one, 0.5f, () =>
            {
              if (m_currentLevelData.StarCount > 1)
              {
                m_starts[1].gameObject.SetActive(true);
                m_starts[1].transform.localScale = new Vector3(0f, 0f, 1f);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star2");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star1, false, true, false);
                ScaleTo(m_starts[1].transform, Vector3.one, 0.5f, () =>
                {
                  if (m_currentLevelData.StarCount > 2)
                  {
                    m_starts[2].gameObject.SetActive(true);
                    m_starts[2].transform.localScale = new Vector3(0f, 0f, 1f);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star3");
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star2, false, true, false);
                    ScaleTo(m_starts[2].transform, Vector3.one, 0.5f, () =>
                    {
                      Singleton<ApplicationContainer>.Instance.EventHolder.OnSetStarHOProgressBar(star3, false, true, true);
                    });
                  }
                });
              }
            });
          }

          // The score count starts alongside the first star rather than after the star chain.
          Score((int)m_score, () =>
          {
            if (m_currentLevelData.IsBot)
            {
              m_buttonOk.gameObject.SetActive(true);
              m_buttonOk.transform.localScale = new Vector3(0f, 0f, 1f);
              Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_galochka");
              ScaleTo(m_buttonOk.transform, Vector3.one, 0.5f, () =>
              {
                m_buttonOk.interactable = true;
              });
            }
            else
            {
              m_objectPlayers.SetActive(true);
              m_objectPlayers.transform.localScale = new Vector3(0f, 0f, 1f);
              ScaleTo(m_objectPlayers.transform, Vector3.one, 0.5f, () =>
              {
                m_buttonOk.gameObject.SetActive(true);
                m_buttonOk.transform.localScale = new Vector3(0f, 0f, 1f);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_galochka");
                ScaleTo(m_buttonOk.transform, Vector3.one, 0.5f, () =>
                {
                  // The OK button stays non-interactable here until PlayerPortraitMove or
                  // SetPlayerOnPlace enables it.
                  PlayerPortraitMove();
                });
              });
            }
          });
        }
      });
    }

    public void OnScrollButtonClick(int direction)
    {
      // Clicks are ignored while another scroll animation or the intro is running; the completion
      // callback re-enables scrolling.
      if (m_isScrollActive)
      {
        ActivateScroll(false);
        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Cards Scroll");
        if (direction < 0)
        {
          // Snaps to the previous step of size 1/(m_botsCount - 2). The 0.001 nudge moves a full
          // step from a position already on a step: with 6 bots and position 0.5, floor(0.499 * 4)
          // = 1, which gives 0.25.
          float endPosition = Mathf.Clamp01(Mathf.Floor((m_leaderBord.horizontalNormalizedPosition - 0.001f) * (m_botsCount - 2)) / (m_botsCount - 2));
          StartCoroutine(ScrollContent(endPosition, 0.5f, false, () =>
            {
              if (endPosition == 0f)
              {
                m_leftScroll.SetActive(false);
              }
              else if (endPosition < 1f)
              {
                m_rightScroll.SetActive(true);
              }
              ActivateScroll(true);
            }
          ));
        }
        else
        {
          // The same on the right, using ceil: with 6 bots, 0.5 becomes ceil(0.501 * 4) = 3, which
          // gives 0.75. Arrow visibility is updated when the scroll ends.
          float endPosition = Mathf.Clamp01(Mathf.Ceil((m_leaderBord.horizontalNormalizedPosition + 0.001f) * (m_botsCount - 2)) / (m_botsCount - 2));
          StartCoroutine(ScrollContent(endPosition, 0.5f, false, () =>
            {
              if (endPosition == 1f)
              {
                m_rightScroll.SetActive(false);
              }
              else if (endPosition > 0f)
              {
                m_leftScroll.SetActive(true);
              }
              ActivateScroll(true);
            }
          ));
        }
      }
    }

    void HidStars()
    {
      foreach (var star in m_starts)
      {
        star.gameObject.SetActive(false);
      }
    }

    private void Score(int endScore, global::System.Action onFinish)
    {
      StartCoroutine(ScoreAnim(endScore, onFinish));
    }

    private void PlayerPortraitMove()
    {
      // A player at place m_botsCount already sits in its final slot at the end, so only the
      // controls are unlocked.
      if (m_playerPlace < m_botsCount)
      {
        // Calls Initialize(false) on the end copy. The flying copy, created under the content's
        // grandparent so the layout does not place it, takes over at the same position.
        m_lastPlaceholderRaiting.Initialize(false);

        CreatePlayerInRaiting(
          Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
          Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_NAME,
          out m_flyingPlayerRating,
          out m_flyingPlayer,
          m_playersContent.parent.parent,
          (int)m_score,
          m_botsCount + 1,
          true,
          1.1f,
          new Vector2(m_portraitWidth, m_portraitHeight)
        );
        m_flyingPlayer.position = m_lastPlaceholder.position;
        m_animator = m_flyingPlayer.GetComponent<Animator>();

        // ScrollPlayer renumbers cards as the flying card passes bots, and it runs until
        // SetPlayerOnPlace stops it.
        m_scrollPlayerCoroutine = StartCoroutine(ScrollPlayer());
        m_animator.Play("MoveUp");
        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Card Stand Up");

        // For ranks 2 and above, the card stays at a fixed screen point while the content scrolls
        // under it. It scrolls first to step (place - 1) over 0.25 s per bot passed, then one more
        // step to (place - 2); for example, 10 bots and place 4 give 3/8 over 1.25 s, then 2/8
        // over 0.5 s.
        if (m_playerPlace >= 2)
        {
          m_endPosition = m_lastPlaceholder.position;
          StartCoroutine(MovePlayer(m_lastPlaceholder.position + m_upperShift, 0.5f, false, () =>
          {
            StartCoroutine(ScrollContent(
              (m_playerPlace - 1) / (m_botsCount - 2f),
              (m_botsCount - m_playerPlace - 1) * 0.25f,
              false,
              () =>
              {
                StartCoroutine(ScrollContent(
                  (m_playerPlace - 2) / (m_botsCount - 2f),
                  0.50f,
                  false,
                  () =>
                  {
                    SetPlayerOnPlace();
                  }
                ));
              }
            ));
          }));
        }
        else
        {
          // The content cannot scroll past the left end, so for ranks 0 and 1 the card also moves.
          // It goes middlePoint of the way from the target back toward its start while the content
          // scrolls to middlePoint, then to the target while the content scrolls to 0. The target
          // is a bot card's world position read before scrolling starts.
          float middlePoint = 0f;

          if (m_playerPlace == 0)
          {
            // For example, with 5 bots and place 0 the target is bot 3's current position,
            // middlePoint is 0.2 and the first leg takes (5 - 0 - 1) * 0.25 = 1 s.
            m_endPosition = m_botTransforms[m_botsCount - 2].position;
            middlePoint = 1f / m_botsCount;
            m_middlePosition = Vector3.Lerp(m_endPosition, m_lastPlaceholder.position, middlePoint);
          }
          else if (m_playerPlace == 1)
          {
            m_endPosition = m_botTransforms[m_botsCount - 1].position;
            middlePoint = 1f / (m_botsCount - 1f);
            m_middlePosition = Vector3.Lerp(m_endPosition, m_lastPlaceholder.position, middlePoint);
          }

          StartCoroutine(MovePlayer(m_lastPlaceholder.position + m_upperShift, 0.5f, false, () =>
          {
            // The content scroll and the card move run in parallel with the same duration.
            StartCoroutine(ScrollContent(middlePoint, (m_botsCount - m_playerPlace - 1) * 0.25f, false));
            StartCoroutine(MovePlayer(m_middlePosition + m_upperShift, (m_botsCount - m_playerPlace - 1) * 0.25f, false, () =>
            {
              StartCoroutine(ScrollContent(0f, 0.5f, false));
              StartCoroutine(MovePlayer(m_endPosition + m_upperShift, 0.5f, false, () =>
              {
                SetPlayerOnPlace();
              }));
            }));
          }));
        }
      }
      else
      {
        m_buttonOk.interactable = true;
        ActivateScroll(true);
      }
    }

    private void ActivateScroll(bool isActive)
    {
      m_leaderBord.horizontal = isActive;
      m_isScrollActive = isActive;
    }

    private void SetPlayerOnPlace()
    {
      // Stops the renumbering coroutine, which PlayerPortraitMove starts before any path reaches
      // here.
      StopCoroutine(m_scrollPlayerCoroutine);
      m_scrollPlayerCoroutine = null;
      m_animator.Play("MoveDown");
      // The bot at the player's index drops one place, because the player now stands before it.
      m_playersInRating[m_playerPlace].SetPlace(m_playerPlace + 2);
      m_flyingPlayerRating.SetPlace(m_playerPlace + 1);
      // Collapses the end copy and widens the in-board slot together. ResizePortrait rebuilds the
      // layout each frame, so the neighbouring rows slide to make room.
      StartCoroutine(ResizePortrait(m_lastPlaceholder, new Vector2(0f, m_portraitHeight), 0.25f));
      StartCoroutine(ResizePortrait(m_placeholder, new Vector2(m_portraitWidth, m_portraitHeight), 0.25f));
      // Lands the card at m_endPosition without the lift. The second MovePlayer to the same point
      // acts as a 2 s pause before the crowns.
      StartCoroutine(MovePlayer(m_endPosition, 0.75f, false, () =>
      {
        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Card Landing");
        StartCoroutine(MovePlayer(m_endPosition, 2f, false, () =>
        {
          // Crowns 0 to 2 go to the top three board positions. The player's slot takes the crown
          // for its rank and the bots behind it shift down one; for ranks 3 and up the first three
          // bots keep theirs and no garland sound plays.
          if (m_playerPlace == 0)
          {
            m_placeholderRaiting.SetCrown(0);
            m_playersInRating[0].SetCrown(1);
            m_playersInRating[1].SetCrown(2);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
            m_leftScroll.SetActive(false);
          }
          else if (m_playerPlace == 1)
          {
            m_playersInRating[0].SetCrown(0);
            m_placeholderRaiting.SetCrown(1);
            m_playersInRating[1].SetCrown(2);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
          }
          else if (m_playerPlace == 2)
          {
            m_playersInRating[0].SetCrown(0);
            m_playersInRating[1].SetCrown(1);
            m_placeholderRaiting.SetCrown(2);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
          }
          else
          {
            m_playersInRating[0].SetCrown(0);
            m_playersInRating[1].SetCrown(1);
            m_playersInRating[2].SetCrown(2);
          }
          // Reveals the in-board slot and destroys the flying copy that stood over it.
          m_placeholderRaiting.Initialize(true);
          Destroy(m_flyingPlayer.gameObject);
          m_buttonOk.interactable = true;
          ActivateScroll(true);
        }));
      }));
    }

    private void CreatePlayerInRaiting(Sprite sprite, string name, out PlayerInRating playerInRating, out RectTransform player, Transform parent, int score, int place, bool isActive, float scale, Vector2 sizeDelta)
    {
      // Scale and sizeDelta are applied after Initialize; a zero x in sizeDelta gives a slot that
      // takes no width in the row.
      playerInRating = Instantiate(m_playerObject, parent).GetComponent<PlayerInRating>();
      player = playerInRating.GetComponent<RectTransform>();
      playerInRating.Initialize(sprite, name, score, place, isActive);
      player.localScale = Vector3.one * scale;
      player.sizeDelta = sizeDelta;
    }

    private float CalculateSlowDown(float t)
    {
      // Easing curve that maps 0 to 0 and 1 to 1, rising fast and slowing near the end. For
      // example, t = 0.5 gives (sqrt(5) - 1) / 2, about 0.618.
      return (Mathf.Sqrt(1f + 8f * t) - 1f) / 2f;
    }

    private IEnumerator ScrollContent(float endPosition, float scrollTime, bool isSlowDown, global::System.Action onFinish = null)
    {
      // Lerps by the elapsed fraction of Time.time each frame, then snaps to endPosition and calls
      // onFinish. A zero scrollTime skips the loop and snaps at once.
      float startTime = Time.time;
      float startPosition = m_leaderBord.horizontalNormalizedPosition;
      while (Time.time < startTime + scrollTime)
      {
        if (isSlowDown)
        {
          m_leaderBord.horizontalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, CalculateSlowDown((Time.time - startTime) / scrollTime));
        }
        else
        {
          m_leaderBord.horizontalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, (Time.time - startTime) / scrollTime);
        }
        yield return null;
      }
      m_leaderBord.horizontalNormalizedPosition = endPosition;
      if (onFinish != null)
      {
        onFinish();
      }
    }

    private IEnumerator ScrollPlayer()
    {
      // currentTarget walks from the last bot toward the first. Each time the card's x passes left
      // of that bot, the card takes the bot's place number and the bot drops one; the loop runs
      // until stopped.
      int currentTarget = m_botsCount - 1;
      while (true)
      {
        if (m_flyingPlayer.position.x < m_botTransforms[currentTarget].position.x)
        {
          m_flyingPlayerRating.SetPlace(currentTarget + 1);
          m_playersInRating[currentTarget].SetPlace(currentTarget + 2);
          currentTarget--;
          m_animator.Play("MoveBack");
          Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Cards Click");
        }
        yield return null;
      }
    }

    private IEnumerator ResizePortrait(RectTransform rect, Vector2 endSize, float resizeTime)
    {
      // The layout is rebuilt each frame and again after the snap, so the row reflows with the
      // changing width.
      float startTime = Time.time;
      Vector2 startSize = rect.sizeDelta;
      while (Time.time < startTime + resizeTime)
      {
        rect.sizeDelta = Vector2.Lerp(startSize, endSize, (Time.time - startTime) / resizeTime);
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
        yield return null;
      }
      rect.sizeDelta = endSize;
      LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
    }

    private IEnumerator MovePlayer(Vector3 endPosition, float moveTime, bool isSlowDown, global::System.Action onFinish = null)
    {
      // Uses the same timing as ScrollContent but moves m_flyingPlayer. It reads the card's
      // position at the start, so chained calls continue from wherever the previous one ended.
      float startTime = Time.time;
      Vector3 startPosition = m_flyingPlayer.position;
      while (Time.time < startTime + moveTime)
      {
        if (isSlowDown)
        {
          m_flyingPlayer.transform.position = Vector3.Lerp(startPosition, endPosition, CalculateSlowDown((Time.time - startTime) / moveTime));
        }
        else
        {
          m_flyingPlayer.transform.position = Vector3.Lerp(startPosition, endPosition, (Time.time - startTime) / moveTime);
        }
        yield return null;
      }
      m_flyingPlayer.transform.position = endPosition;
      if (onFinish != null)
      {
        onFinish();
      }
    }

    private IEnumerator ScoreAnim(int end, global::System.Action onFinish)
    {
      // Counts up at 10,000 points per second, so a score of 25,000 takes about 2.5 s. The
      // progress-line fraction is the current count over the level score and can pass 1 on the
      // last frame, before the text snaps to end.
      bool Iscalculate = true;
      float curentscore = 0;
      while (Iscalculate)
      {
        curentscore += Time.deltaTime * 10000;
        m_levelScore.text = ((int)curentscore).ToString();
        Singleton<ApplicationContainer>.Instance.EventHolder.OnFillProgressLine(curentscore / m_currentLevelData.Score);
        if (curentscore >= end)
        {
          Iscalculate = false;
          m_levelScore.text = end.ToString();
          if (onFinish != null)
          {
            onFinish();
          }
        }
        yield return null;
      }

    }
  }
}
