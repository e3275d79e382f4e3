/*
 * Lets the player tune a level's bot speed and wait coefficients with two sliders. Initialize
 * copies the model's current values into the sliders and keeps the callback. The change handlers
 * write slider values straight back into that same LevelModel instance, so edits apply with no
 * separate save step. OK raises the window-close event and then runs the callback.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BotDifficulty
{
    public class BotDifficulty : ObjectWindow
    {
        [SerializeField]
        private Slider m_speedSlider;
        [SerializeField]
        private Slider m_troubleSlider;

        private LevelModel m_currentLevelModel;
        private global::System.Action m_onFinish;

        public void Initialize(LevelModel levelModel, global::System.Action onFinish)
        {
            base.Initialize();

            m_currentLevelModel = levelModel;

            m_speedSlider.value = m_currentLevelModel.BotSpeedCoef;
            m_troubleSlider.value = m_currentLevelModel.BotWaitCoef;

            m_onFinish = onFinish;
        }

        public void OnOkButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            m_onFinish?.Invoke();
        }

        public void OnSpeedChange()
        {
            m_currentLevelModel.BotSpeedCoef = m_speedSlider.value;
        }

        public void OnTroubleChange()
        {
            m_currentLevelModel.BotWaitCoef = m_troubleSlider.value;
        }

        /// <summary>
        /// Stores the game-state flag as 1 before raising the settings event, so code reacting to
        /// that event already sees the flag set.
        /// </summary>
        public void OnGoToOptionsClick()
        {
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_NEED_SHOW_ARROW,
                1);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClick();
        }
    }
}
