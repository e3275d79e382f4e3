/*
 * Runs an associative-series level. A builder lays out board elements from a pool of series, and
 * the player, or an optional bot, must activate the two copies of the current series' out-of-line
 * sprite. Events from the shared event holder drive play: an activation tries a match, and a match
 * animates one copy to its card silhouette, flies the rest of that series off-screen, moves on to
 * the next objective, scores and checks for completion. Objectives are indices into m_seriesPool,
 * taken from the end of m_objectives. Separate timers handle level time, the combo reset and
 * random movement. Handlers are attached in Initialize and detached in UnloadData, which
 * OnComplete calls.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.Associations;
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.AssociativeSeries
{
	internal class LevelAssociativeSeries : LevelBase
	{
		/// <summary>
		/// Series definitions. Each objective value indexes this list, and the current entry
		/// supplies the out-of-line sprite and the Serie sprites used by hint, match, drop and
		/// tutorial.
		/// </summary>
		[SerializeField]
		private List<AssociativeSeriesObjective> m_seriesPool;

		/// <summary>
		/// Crystal sprites given to the builder through GetCristalSprite, which picks one at random
		/// on each call.
		/// </summary>
		[SerializeField]
		private List<Sprite> m_spriteCristal;

		[SerializeField]
		private Sprite m_dinamitSprite;

		[SerializeField]
		private GameObject m_commonPrefab;

		[SerializeField]
		private GameObject m_leavesPrefab;

		[SerializeField]
		private GameObject m_botControllerObject;

		/// <summary>
		/// Elements still in play, filled by the builder. Matched and dropped elements are removed
		/// at once, so hints, matching and random movement only see live pieces.
		/// </summary>
		private List<Associations_Element> m_instants;

		/// <summary>
		/// Pool indices still to solve, consumed from the end. When it is empty, a level without a
		/// bot is complete.
		/// </summary>
		private List<int> m_objectives;

		protected AssociativeSeriesBuilder m_builder;

		/// <summary>
		/// Stays -1 until CalculateObjectiveItems picks the first objective. Every lambda that
		/// indexes m_seriesPool with it relies on that having run.
		/// </summary>
		private int m_currentObjective = -1;

		protected int m_currentScore;

		protected Timer m_timer;

		/// <summary>
		/// Re-armed for 5 seconds after each match. When it fires, the combo multiplier drops back
		/// to 1.
		/// </summary>
		protected Timer m_timerCombo;

		protected Timer m_timeRundomMove;

		protected int m_scoreStep = 5;

		/// <summary>
		/// Multiplier on m_scoreStep. It rises by one per match, up to 5.
		/// </summary>
		protected int m_scoreBoneseFactor = 1;

		private int m_bonuseScore = 500;

		/// <summary>
		/// Crystals counted toward the next free hint. It wraps to 0 at 10, while m_cristalfound
		/// keeps the running total.
		/// </summary>
		private int m_bonuseHint;

		private int m_cristalfound;

		private int m_hintUsed;

		private List<Sprite> m_objectiveSprite;

		private List<Vector2> m_leavesGrid;

		private List<LeavesHO> m_leavesList;

		private BotController m_botController;

		private int m_playerScore;

		private int m_botScore;

		private bool m_hasSiluet;

		private bool m_hasBot;

		/// <summary>
		/// Matches either side needs to win a bot level, set in StartLevel.
		/// </summary>
		private int m_aimScoreForBot;

		private bool m_isSiluetCalculationBlocked;

		private bool m_isTimeOver;

		private bool m_levelComplete;

		private bool m_tutorialActive;

		public bool IsSiluet
		{
			get
			{
				return m_hasSiluet;
			}
		}

		public override void Initialize(Assets.Scripts.System.DataBase.Models.Level.LevelModel model)
		{
			base.Initialize(model);
			ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string> { "HO_Game_1", "HO_Game_2", "HO_Game_3" });
			InitEvents();
			// A positive BotSpeed in the model is what turns a level into a bot battle. The avatar
			// event fires before StartLevel, so the avatar is set before the board is built.
			m_hasBot = CurrentLevelModel.BotSpeed > 0f;
			if (m_hasBot)
			{
				ApplicationContainer.Instance.EventHolder.OnSetBotAvatar(CurrentLevelModel.BotFighter);
			}
			StartLevel();
		}

		private void InitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += OnItemActive;
			ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent += CalculateBonuseHint;
			ApplicationContainer.Instance.EventHolder.OnLeavesEndDragEvent += EndDragLeaves;
			ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
			ApplicationContainer.Instance.EventHolder.OnResumTimerEvent += OnResum;
			ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
			ApplicationContainer.Instance.EventHolder.OnBombDoneEvent += RestartRandomMove;
			ApplicationContainer.Instance.EventHolder.OnCardLevelCompleteEvent += OnComplete;
			ApplicationContainer.Instance.EventHolder.OnConstraintCloseEvent += CheckComplete;
			ApplicationContainer.Instance.EventHolder.OnStartBotEvent += StartBot;
		}

		private void UninitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
			ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
			ApplicationContainer.Instance.EventHolder.OnLeavesEndDragEvent -= EndDragLeaves;
			ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
			ApplicationContainer.Instance.EventHolder.OnResumTimerEvent -= OnResum;
			ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
			ApplicationContainer.Instance.EventHolder.OnBombDoneEvent -= RestartRandomMove;
			ApplicationContainer.Instance.EventHolder.OnCardLevelCompleteEvent -= OnComplete;
			ApplicationContainer.Instance.EventHolder.OnConstraintCloseEvent -= CheckComplete;
			ApplicationContainer.Instance.EventHolder.OnStartBotEvent -= StartBot;
		}

		/// <summary>
		/// Resets state and rebuilds the board. OnRestart also calls this, so each timer is created
		/// once and reused, and its handlers are removed before they are added again.
		/// </summary>
		private void StartLevel()
		{
			m_isTimeOver = false;
			m_levelComplete = false;
			m_bonuseScore = ApplicationContainer.Instance.GlobalConst.BONUS_SCORE;
			ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen(null);
			m_builder = new AssociativeSeriesBuilder();
			// The builder fills m_instants and m_objectives through out parameters, and the leaves
			// list and grid by ref.
			m_builder.Build(CurrentLevelModel, m_seriesPool, m_levelItemObj, base.transform, out m_instants, out m_objectives, GetCristalSprite, m_commonPrefab, m_leavesPrefab, m_dinamitSprite, ref m_leavesList, ref m_leavesGrid);
			// The current objective must be chosen before the build-complete event, because its
			// handler may run PrepareForTutorial, which indexes m_seriesPool with
			// m_currentObjective.
			CalculateObjectiveItems(true);
			ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(m_objectives.Count);
			ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();
			if (m_timer == null)
			{
				m_timer = AddTimer();
			}
			else
			{
				// Detaching first keeps a restart from attaching ChangeLevelTime a second time.
				m_timer.OnChangeTimEvent -= ChangeLevelTime;
				m_timer.Stop();
			}
			m_timer.OnChangeTimEvent += ChangeLevelTime;
			if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
			{
				// Mode 1 uses the model time. Higher modes shorten it by HARD_MOD_COOFICIENT: a
				// Time of 120 with a coefficient of 0.25 gives 90 seconds. Mode 0 calls Init with
				// no arguments, so no time-over callback is attached.
				float time = ((ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode != 1) ? (CurrentLevelModel.Time - CurrentLevelModel.Time * ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT) : CurrentLevelModel.Time);
				m_timer.Init(time, delegate
				{
					LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
					m_isTimeOver = true;
				});
				m_timer.AddOptionalAction(15f, LittleTimeLeft);
			}
			else
			{
				m_timer.Init();
			}
			if (m_timerCombo == null)
			{
				m_timerCombo = AddTimer();
			}
			else
			{
				m_timerCombo.Stop();
			}
			if (m_hasBot)
			{
				ApplicationContainer.Instance.EventHolder.OnBotStop();
				ApplicationContainer.Instance.EventHolder.OnRestartBot();
				m_playerScore = 0;
				m_botScore = 0;
				// Integer division. For pair counts 5, 3 and 2, (10 - 1) / 2 gives 4 matches to
				// win.
				m_aimScoreForBot = (CurrentLevelModel.PairCount + CurrentLevelModel.SecondPairCount + CurrentLevelModel.ThirdPairCount - 1) / 2;
			}
			// The move timer is created only for moving levels. Once it exists, every start stops
			// it and re-arms it.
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
		/// Clears score, combo and objective sprites, destroys the current items through the event,
		/// then rebuilds through StartLevel.
		/// </summary>
		public override void OnRestart()
		{
			base.OnRestart();
			m_objectiveSprite = null;
			m_currentScore = 0;
			m_scoreBoneseFactor = 1;
			ApplicationContainer.Instance.EventHolder.OnDestroyItem();
			ApplicationContainer.Instance.EventHolder.OnLevelStart(CurrentLevelModel);
			StartLevel();
		}

		/// <summary>
		/// Runs on the build-complete event. The loading screen calls ShowLevelBegin when it
		/// finishes. Tutorial step 180 is prepared only while its game-state key is missing.
		/// </summary>
		private void BuildLevelComplit()
		{
			if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
			{
				ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
			}
			ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore, false);
			if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 180))
			{
				PrepareForTutorial();
			}
		}

		/// <summary>
		/// Returns the local positions of the two out-of-line copies. If exactly two are not found,
		/// the list is empty. Leaves within 2.5 units of a returned position are then slid to free
		/// grid cells that are outside 2.5 units of every returned position.
		/// </summary>
		public override List<Vector2> OnHint()
		{
			List<Vector2> output = new List<Vector2>();
			List<Associations_Element> outOfLine = m_instants.FindAll((Associations_Element x) => x.SpriteRenderer.sprite == m_seriesPool[m_currentObjective].GetOutOfLineSprite());
			if (outOfLine.Count == 2)
			{
				output.Add(outOfLine[0].transform.localPosition);
				output.Add(outOfLine[1].transform.localPosition);
			}
			if (m_leavesList != null && m_leavesList.Count > 0)
			{
				List<LeavesHO> leavesToMove = new List<LeavesHO>();
				for (int j = 0; j < output.Count; j++)
				{
					for (int k = 0; k < m_leavesList.Count; k++)
					{
						if (Vector2.Distance(output[j], new Vector2(m_leavesList[k].gameObject.transform.position.x, m_leavesList[k].gameObject.transform.position.y)) < 2.5f)
						{
							leavesToMove.Add(m_leavesList[k]);
						}
					}
				}
				List<Vector2> freeCells = new List<Vector2>();
				foreach (Vector2 item in m_leavesGrid)
				{
					// A cell counts as occupied only when a leaf sits exactly on it, as happens
					// after a drag snaps a leaf to the grid in EndDragLeaves.
					if (!m_leavesList.Find((LeavesHO it) => it.transform.position.x == item.x && it.transform.position.y == item.y))
					{
						freeCells.Add(item);
					}
				}
				for (int l = 0; l < output.Count; l++)
				{
					freeCells.RemoveAll((Vector2 x) => Vector2.Distance(output[l], x) < 2.5f);
				}
				// Free cells are handed out in grid order. Leaves left over once the cells run out
				// stay where they are.
				int freeIndex = 0;
				foreach (LeavesHO leaf in leavesToMove)
				{
					if (freeIndex >= freeCells.Count)
					{
						break;
					}
					Vector2 target = freeCells[freeIndex];
					ApplicationContainer.Instance.AudioController.PlaySound("ho/leaves_move_" + Random.Range(1, 2));
					leaf.SinusMove(new Vector3(target.x, target.y, leaf.transform.localPosition.z), 1f, null);
					freeIndex++;
				}
			}
			return output;
		}

		/// <summary>
		/// The bot's targets: the two copies of the current series' out-of-line sprite, as the
		/// hint finds them.
		/// </summary>
		public List<LevelItem> OnHintForBot()
		{
			List<LevelItem> list = new List<LevelItem>();
			list.AddRange(m_instants.FindAll((Associations_Element x) => x.SpriteRenderer.sprite == m_seriesPool[m_currentObjective].GetOutOfLineSprite()));
			return list;
		}

		/// <summary>
		/// Called after each match animation and on the constraint-close event. In bot levels,
		/// either side reaching m_aimScoreForBot ends the level, and the player's total is checked
		/// first. Without a bot, the level ends once no objectives remain.
		/// </summary>
		private void CheckComplete()
		{
			if (m_hasBot)
			{
				if (m_playerScore >= m_aimScoreForBot)
				{
					OnComplete();
				}
				if (m_botScore >= m_aimScoreForBot)
				{
					LoseLevelBot();
				}
			}
			else if (m_objectives.Count == 0)
			{
				OnComplete();
			}
		}

		public override void OnComplete()
		{
			// Unloading first detaches every event handler, so late events cannot act on a
			// finished level while scores are computed.
			UnloadData();
			if (m_timer != null)
			{
				m_timer.Stop();
			}
			WinCalculateScore();
			m_levelData.IsBot = m_hasBot;
			if (m_hasBot)
			{
				ApplicationContainer.Instance.EventHolder.OnBotStop();
				ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
			}
			base.OnComplete();
		}

		/// <summary>
		/// Takes the last remaining index as the current objective and publishes its Serie sprites.
		/// With no objectives left, m_currentObjective keeps the solved one.
		/// </summary>
		private void CalculateObjectiveItems(bool isFirstTime)
		{
			if (m_objectiveSprite == null)
			{
				m_objectiveSprite = new List<Sprite>();
			}
			if (m_objectives.Count > 0)
			{
				m_currentObjective = m_objectives[m_objectives.Count - 1];
				m_objectiveSprite = m_seriesPool[m_currentObjective].Serie;
				ApplicationContainer.Instance.EventHolder.OnChangeSiluetItems(m_objectiveSprite, isFirstTime, -1);
			}
		}

		/// <summary>
		/// Tries a match for the side that made the activation, skipping blocked items. If there is
		/// no match and the player made the activation, every other player-active element is
		/// deactivated, so only the newest selection stays. Bot selections are left alone.
		/// </summary>
		private void OnItemActive(LevelItem item)
		{
			bool matched = false;
			if (!item.IsBlocked)
			{
				matched = TryMatchItem(item.IsActiveByBot);
			}
			if (matched || item.IsActiveByBot)
			{
				return;
			}
			List<Associations_Element> activeItems = m_instants.FindAll((Associations_Element x) => x.IsActive);
			if (activeItems.Count <= 1)
			{
				return;
			}
			foreach (Associations_Element other in activeItems)
			{
				if (!(other == item) && !other.IsActiveByBot)
				{
					other.DeactivateItem();
				}
			}
		}

		/// <summary>
		/// Only an exact pair counts: the active elements of one side must number exactly two,
		/// share a sprite, and that sprite must be out-of-line for the current series. Three active
		/// player items never match.
		/// </summary>
		private bool TryMatchItem(bool isActiveByBot)
		{
			List<Associations_Element> list;
			if (isActiveByBot)
			{
				list = m_instants.FindAll((Associations_Element x) => x.IsActive && x.IsActiveByBot);
			}
			else
			{
				list = m_instants.FindAll((Associations_Element x) => x.IsActive && !x.IsActiveByBot);
			}
			if (list.Count == 2 && list[0].SpriteRenderer.sprite == list[1].SpriteRenderer.sprite && m_seriesPool[m_currentObjective].IsOutOfLine(list[0].SpriteRenderer.sprite))
			{
				if (m_tutorialActive)
				{
					// The first match during the tutorial records step 180 as done, closes the
					// step and resumes the timer that TutorialStep stopped.
					ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 180, 1);
					ApplicationContainer.Instance.EventHolder.OnCloseStep();
					m_tutorialActive = false;
					m_timer.Resume();
				}
				// Removes the first occurrence of the current index. The next objective is only
				// chosen in the animation callback below, so DropItems still sees the solved
				// series.
				m_objectives.Remove(m_currentObjective);
				// The animation chain: the first copy merges, then shrinks to half size while it
				// flies to the card silhouette holding its sprite. On arrival it is destroyed, and
				// the next objective, score, completion check and random movement follow in that
				// order. The series drop starts as the flight begins.
				list[0].Combine(delegate
				{
					Vector3 position = ApplicationContainer.Instance.UIController.SiluetsInCard.Find((KeyValuePair<Sprite, Transform> it) => it.Key == list[0].SpriteRenderer.sprite).Value.position;
					list[0].SpriteRenderer.sortingOrder = 111;
					list[0].ScaleTo(Vector3.one * 0.5f, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION, null);
					list[0].MoveTo(position, delegate
					{
						list[0].DestroySelf();
						CalculateObjectiveItems(false);
						CalculateScore(isActiveByBot);
						CheckComplete();
						RestartRandomMove();
					}, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
					DropItems();
				}, false);
				list[1].Combine(null, true);
				// Both copies leave m_instants at once, so hints, the bot and the mover no longer
				// pick them during the animation.
				m_instants.Remove(list[0]);
				m_instants.Remove(list[1]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Collects every remaining element whose sprite belongs to the current series and sends
		/// each to three times its local position, so (2, 1) goes to (6, 3), off toward the edges.
		/// At least one such element must remain. Only the first element's arrival destroys the
		/// whole group.
		/// </summary>
		private void DropItems()
		{
			List<Associations_Element> serieInstants = new List<Associations_Element>();
			for (int i = 0; i < m_seriesPool[m_currentObjective].Serie.Count; i++)
			{
				serieInstants.AddRange(m_instants.FindAll((Associations_Element x) => x.SpriteRenderer.sprite == m_seriesPool[m_currentObjective].Serie[i]));
			}
			Vector3 flyOutPosition = new Vector3(serieInstants[0].transform.localPosition.x * 3f, serieInstants[0].transform.localPosition.y * 3f, serieInstants[0].transform.localPosition.z);
			serieInstants[0].IsMatchItem = true;
			serieInstants[0].MoveTo(flyOutPosition, delegate
			{
				DestroyItems(serieInstants);
			}, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
			m_instants.Remove(serieInstants[0]);
			for (int j = 1; j < serieInstants.Count; j++)
			{
				flyOutPosition = new Vector3(serieInstants[j].transform.localPosition.x * 3f, serieInstants[j].transform.localPosition.y * 3f, serieInstants[j].transform.localPosition.z);
				serieInstants[j].IsMatchItem = true;
				serieInstants[j].MoveTo(flyOutPosition, null, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
				m_instants.Remove(serieInstants[j]);
			}
		}

		private void DestroyItems(List<Associations_Element> items)
		{
			foreach (Associations_Element item in items)
			{
				item.DestroySelf();
			}
		}

		private void ChangeLevelTime(float currentTime)
		{
			// Formats seconds as minutes and padded seconds: 125.7 becomes "2:05".
			ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format("{0}:{1:00}", (int)currentTime / 60, (int)currentTime % 60));
		}

		/// <summary>
		/// The shared score grows by step times combo: with step 5, successive quick matches add 5,
		/// 10, 15, 20, then 25 each time. The combo timer restarts on every match. Bot and player
		/// matches feed the same m_currentScore, while their head-to-head counts stay separate.
		/// </summary>
		private void CalculateScore(bool isActiveByBot)
		{
			ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(m_objectives.Count);
			m_currentScore += m_scoreStep * m_scoreBoneseFactor;
			if (m_scoreBoneseFactor < 5)
			{
				m_scoreBoneseFactor++;
			}
			m_timerCombo.Init(5f, delegate
			{
				m_scoreBoneseFactor = 1;
			});
			ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore, false);
			if (isActiveByBot)
			{
				ApplicationContainer.Instance.EventHolder.OnChangeBotScore(++m_botScore);
			}
			else
			{
				ApplicationContainer.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
			}
		}

		private void WinCalculateScore()
		{
			// In timed modes, score is the match score plus remaining seconds times 50, or times
			// 10 below level 1, plus the bonus. For example, 60 + 30 * 50 + 500 = 2060.
			if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
			{
				int pointsPerSecond = 50;
				if (CurrentLevelModel.LevelNumber < 1)
				{
					pointsPerSecond = 10;
				}
				m_score = m_currentScore + (int)(m_timer.CurrentTime * pointsPerSecond) + m_bonuseScore;
				m_scoreLevelComplete = m_score;
			}
			else
			{
				// Sorts bot scores in descending order, so the first entry is the best. In mode 0,
				// m_score is that best score plus 150.
				CurrentLevelModel.BotScore.Sort((KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b) => b.Value - a.Value);
				m_score = CurrentLevelModel.BotScore[0].Value + 150;
				int pointsPerSecond = 50;
				if (CurrentLevelModel.LevelNumber < 1)
				{
					pointsPerSecond = 10;
				}
				// In mode 0 the timer counts up, so the bonus uses time left under CurrentLevelModel.Time,
				// clamped so overtime never goes negative.
				m_scoreLevelComplete = m_currentScore + (int)(Mathf.Clamp(CurrentLevelModel.Time - m_timer.CurrentTime, 0f, CurrentLevelModel.Time) * pointsPerSecond) + m_bonuseScore;
			}
			// Stars compare m_score against TotalScore scaled by the two constants: three if it is
			// above the higher threshold, two if above the lower one, otherwise one.
			int starCount = ((CurrentLevelModel.TotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score) ? 3 : ((CurrentLevelModel.TotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score) ? 2 : 1));
			m_levelData.Score = m_scoreLevelComplete;
			m_levelData.CristalFound = m_cristalfound;
			m_levelData.TimeLeft = m_timer.CurrentTime;
			m_levelData.StarCount = starCount;
			m_levelData.NoHintBonuse = m_bonuseHint;
			m_levelData.BotScore = CurrentLevelModel.BotScore;
			m_levelData.LevelNumber = CurrentLevelModel.LevelNumber;
		}

		private void CalculateBonuseHint()
		{
			m_bonuseHint++;
			m_cristalfound++;
			// Every tenth crystal grants a hint and plays the ready sound.
			if (m_bonuseHint == 10)
			{
				m_hintCount++;
				ApplicationContainer.Instance.AudioController.PlaySound("hint_ready");
				ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
				m_bonuseHint = 0;
			}
		}

		/// <summary>
		/// Each one-second tick picks a random element. An active element is not moved, and the
		/// timer is simply re-armed. Any other element travels over one second to a random point
		/// inset one unit from the screen bounds, and the next tick is armed on arrival. The chain
		/// stops once no elements remain.
		/// </summary>
		private void RandomMoveItem()
		{
			if (m_instants.Count == 0)
			{
				return;
			}
			m_timeRundomMove.Init(1f, delegate
			{
				Associations_Element associations_Element = null;
				if (m_instants.Count == 0)
				{
					return;
				}
				int index = Random.Range(0, m_instants.Count);
				associations_Element = m_instants[index];
				Vector3 position = new Vector3(Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1f, ApplicationContainer.Instance.ScrenMaxPoint.x - 1f), Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1f, ApplicationContainer.Instance.ScrenMaxPoint.y - 1f), associations_Element.transform.localPosition.z);
				if (associations_Element.IsActive)
				{
					m_timeRundomMove.Stop();
					RandomMoveItem();
				}
				else
				{
					associations_Element.MoveTo(position, delegate
					{
						m_timeRundomMove.Stop();
						RandomMoveItem();
					}, 1f);
				}
			});
		}

		/// <summary>
		/// Snaps a dropped leaf to the nearest grid cell that no leaf occupies exactly. If no cell
		/// is closer than 1000 units, the drop position is returned unchanged.
		/// </summary>
		private Vector2 EndDragLeaves(Vector2 pos)
		{
			float nearestDistance = 1000f;
			Vector2 result = pos;
			foreach (Vector2 item in m_leavesGrid)
			{
				if (!(Vector2.Distance(item, pos) < nearestDistance) || m_leavesList.Find((LeavesHO it) => it.transform.position.x == item.x && it.transform.position.y == item.y))
				{
					continue;
				}
				nearestDistance = Vector2.Distance(item, pos);
				result = item;
			}
			return result;
		}

		/// <summary>
		/// Destroys the items and detaches the handlers before the base unload runs.
		/// </summary>
		public override void UnloadData()
		{
			ApplicationContainer.Instance.EventHolder.OnDestroyItem();
			UninitEvents();
			base.UnloadData();
		}

		/// <summary>
		/// Keeps the timer stopped while the intro shows. The tags describe level features, and bot
		/// levels use the "bot" type with tag "0". On close, the timer resumes, then the tutorial
		/// step runs, then either the battle animation or the first-entry hint.
		/// </summary>
		private void ShowLevelBegin()
		{
			if (m_timer != null)
			{
				m_timer.Stop();
			}
			List<string> typesOfBattle = new List<string>();
			string type = string.Empty;
			if (m_hasBot)
			{
				type = "bot";
				typesOfBattle.Add("0");
			}
			else
			{
				type = CurrentLevelModel.Type;
				if (CurrentLevelModel.CountOfBombs > 0)
				{
					typesOfBattle.Add("isBomb");
				}
				if (CurrentLevelModel.CountOfLeaves > 0)
				{
					typesOfBattle.Add("isLeaves");
				}
				if (CurrentLevelModel.IsMoving)
				{
					typesOfBattle.Add("isMoving");
				}
				if (CurrentLevelModel.IsStaying)
				{
					typesOfBattle.Add("isStaying");
				}
			}
			ApplicationContainer.Instance.EventHolder.OnShowLevelBegin(type, typesOfBattle, delegate
			{
				m_timer.Resume();
				TutorialStep();
				if (m_hasBot)
				{
					ApplicationContainer.Instance.EventHolder.ShowBattleAnimation();
				}
				else
				{
					ShowHintHelp(CurrentLevelModel.Type);
				}
			});
		}

		private void StartBot()
		{
			// Mode 0 slows the bot: speed 2 and wait 1 become 1.6 and 1.2.
			float botSpeedFactor = 1f;
			if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
			{
				botSpeedFactor = 0.8f;
			}
			InitializeBotController(CurrentLevelModel.BotSpeed * botSpeedFactor, CurrentLevelModel.BotWaitTime + CurrentLevelModel.BotWaitTime * (1f - botSpeedFactor));
			m_timer.Resume();
			ShowHintHelp(CurrentLevelModel.Type);
		}

		/// <summary>
		/// The controller is instantiated once and restarted afterwards. Each time it receives
		/// OnHintForBot as its source of targets.
		/// </summary>
		private void InitializeBotController(float botSpeed, float botWaitTime)
		{
			if (m_botController == null)
			{
				m_botController = Object.Instantiate(m_botControllerObject, base.transform).GetComponent<BotController>();
				m_botController.Initialize(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
			}
			else
			{
				m_botController.RestartBot(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
			}
		}

		/// <summary>
		/// In mode 0, each bot loss weakens the bot on CurrentLevelModel itself: speed times 0.7,
		/// wait time times 1.3. The softer bot carries over to later restarts.
		/// </summary>
		protected override void LoseLevel(string message)
		{
			if (m_timer != null)
			{
				m_timer.Stop();
			}
			if (m_hasBot)
			{
				ApplicationContainer.Instance.EventHolder.OnBotStop();
				if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
				{
					CurrentLevelModel.BotSpeed *= 0.7f;
					CurrentLevelModel.BotWaitTime += CurrentLevelModel.BotWaitTime * 0.3f;
				}
			}
			base.LoseLevel(message);
		}

		private void LoseLevelBot()
		{
			LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
		}

		private int CalculateCount()
		{
			return m_objectives.Count;
		}

		/// <summary>
		/// Puts the two out-of-line copies at fixed spots, (0, -1) and (2, 1), so the tutorial pair
		/// is easy to find. At least two copies must exist.
		/// </summary>
		private void PrepareForTutorial()
		{
			m_tutorialActive = true;
			List<Associations_Element> list = m_instants.FindAll((Associations_Element x) => x.SpriteRenderer.sprite == m_seriesPool[m_currentObjective].GetOutOfLineSprite());
			list[0].transform.localPosition = new Vector3(0f, -1f, list[0].transform.localPosition.z);
			list[1].transform.localPosition = new Vector3(2f, 1f, list[1].transform.localPosition.z);
		}

		/// <summary>
		/// Highlights every element of the current series, shows the text for step 180 and stops
		/// the timer until the tutorial match resumes it.
		/// </summary>
		private void TutorialStep()
		{
			if (m_tutorialActive)
			{
				TutorialData tutorialData = new TutorialData();
				List<Associations_Element> seriesItems = m_instants.FindAll((Associations_Element x) => m_seriesPool[m_currentObjective].Serie.Contains(x.SpriteRenderer.sprite));
				List<GameObject> objects = new List<GameObject>();
				foreach (Associations_Element item in seriesItems)
				{
					objects.Add(item.gameObject);
				}
				tutorialData.objects = objects.ToArray();
				tutorialData.IsArrow = false;
				tutorialData.Step = 180;
				tutorialData.Z = 220f;
				tutorialData.NeedOkBtn = false;
				List<string> texts = new List<string>();
				texts.Add(LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 180)));
				tutorialData.Texts = texts;
				ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
				m_timer.Stop();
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
		/// The first entry into each combination of type, bot and silhouette, keyed by
		/// FIRST_LEVEL_ENTER plus suffixes, records the key, grants a hint, triggers a hint click
		/// and restores the bonus.
		/// </summary>
		private void ShowHintHelp(string type)
		{
			string botSuffix = string.Empty;
			string siluetSuffix = string.Empty;
			string timerSuffix = string.Empty;
			if (m_hasBot)
			{
				botSuffix = "_bot";
			}
			if (m_hasSiluet)
			{
				siluetSuffix = "_siluet";
			}
			if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + botSuffix + siluetSuffix + timerSuffix))
			{
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + botSuffix + siluetSuffix + timerSuffix, 1);
				m_hintCount++;
				ApplicationContainer.Instance.EventHolder.OnHintButtonClick();
				m_bonuseScore = ApplicationContainer.Instance.GlobalConst.BONUS_SCORE;
			}
		}

		/// <summary>
		/// Called after a bomb and after each match, so random movement resumes on the reduced set
		/// of elements.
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

		private void LittleTimeLeft()
		{
			ApplicationContainer.Instance.AudioController.PlaySound("ho/timer_end_v2");
			ApplicationContainer.Instance.EventHolder.OnSetActiveHoTimerModifing(true);
		}

		private bool ContainsSublist<T>(List<T> first, List<T> second)
		{
			// Returns true when every element of second is in first. An empty second list gives
			// true.
			foreach (T item in second)
			{
				if (!first.Contains(item))
				{
					return false;
				}
			}
			return true;
		}

		private Sprite GetCristalSprite()
		{
			// Needs a non-empty sprite list; the integer Range upper bound is exclusive, so every
			// index is valid.
			return m_spriteCristal[Random.Range(0, m_spriteCristal.Count)];
		}
	}
}
