/*
 * Persistent singleton that owns the save manager, the loaded game data, the ad manager and the
 * game state manager. The first Global to wake keeps itself, survives scene loads and initializes;
 * any later one destroys its own object. Reading Instance before any Global exists creates one on
 * a new object. When no save exists, this code leaves CurrentGameData unassigned.
 */
using UnityEngine;
using ClickerFishing.Data;
using UnityEngine.SceneManagement;
using ClickerFishing.Systems.States;
using ClickerFishing.Systems.SaveLoad;

namespace ClickerFishing.Systems
{
   public class Global : MonoBehaviour
   {
      private static Global _instance;

      [SerializeField] private GameStateManager _gameStateManager;

      public static Global Instance
      {
         get
         {
            // Uses Unity's object test, so a destroyed instance also counts as missing.
            if (!_instance)
            {
               var go = new GameObject(typeof(Global).Name);
               _instance = go.AddComponent<Global>();
            }
            return _instance;
         }
      }

      public GameStateManager GameStateManager
      {
         get { return _gameStateManager; }
      }

        public SaveManager SaveManager { get; private set; }
        public GameData CurrentGameData { get; set; }

        public AdManager AdManager { get; private set; }

        private void Awake()
        {
            if (_instance == null)
                _instance = this;

            if (_instance != this)
            {
                Destroy(gameObject);
            }
            else
                Initialize();
        }

        private void Initialize()
        {
            DontDestroyOnLoad(gameObject);

            // Falls back to a GameStateManager on a child when none is assigned in the inspector.
            if (_gameStateManager == null)
            {
                _gameStateManager = GetComponentInChildren<GameStateManager>();
            }

            // Dependency Injection used here
            SaveManager = new SaveManager(new BinaryFormatterSaveLoad<GameData>());

            if (SaveManager.DoesSaveExist("GameData"))
            {
                CurrentGameData = SaveManager.Load(SaveManager.GetSaveName());
            }

            AdManager = new AdManager();
        }
    }
}
