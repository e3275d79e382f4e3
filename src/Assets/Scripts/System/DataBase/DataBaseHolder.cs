/*
 * A Unity component that is kept across scene loads and owns the shared data services: game state,
 * profiles, file manager and level data. Its getters return null until Initialize has run.
 */
using Assets.Scripts.System.DataBase.Model.Profile;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.DataBase.Tools;
using UnityEngine;

namespace Assets.Scripts.System.DataBase
{
    public class DataBaseHolder : MonoBehaviour
    {
        IGameState m_gameState;
        ProfilesContainer m_profilesContainer;
        LevelDataController m_levelDataController;
        FileManager m_fileManager;

        public IGameState GameState
        {
            get { return m_gameState; }
        }

        public ProfilesContainer Profiles
        {
            get { return m_profilesContainer; }
        }

        public LevelDataController LevelDataController
        {
            get { return m_levelDataController; }
        }

        public FileManager FileManager
        {
            get { return m_fileManager; }
        }

        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);

            m_profilesContainer = new ProfilesContainer();
            m_gameState = new GameState();
            m_fileManager = new FileManager();

            // Built last because its constructor and Initialize read XML through
            // ApplicationContainer's DataBaseHolder.FileManager, which must already be assigned by
            // then.
            m_levelDataController = new LevelDataController();
            m_levelDataController.Initialize();
        }
    }
}
