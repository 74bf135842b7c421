/*
 * Gives the game one scene-wide access point to its core managers and starts them in a fixed
 * order. In Awake the first instance takes the static slot, and the component is removed from any
 * later duplicate. The instance that holds the slot fills in any unassigned manager reference by
 * searching its children or the scene. It then calls each manager's initialisation. Other code
 * reaches the managers through Instance.
 */
using UnityEngine;

using ClickerFishing.Audio;
using ClickerFishing.Pooling;
using ClickerFishing.UI;

namespace ClickerFishing.Systems
{
    public class Globals : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake or by the Instance getter, and every later Globals checks itself
        /// against it.
        /// </summary>
        private static Globals _instance;

        [SerializeField] private Pools _pools;
        [SerializeField] private EventManager _eventManager;
        [SerializeField] private GameManager _gameManager;
        [SerializeField] private AudioManager _audioManager;
        [SerializeField] private Player _player;
        [SerializeField] private GridManager _gridManager;
        [SerializeField] private Ascension _ascension;
        [SerializeField] private CameraMovement _cameraMovement;

        public static Globals Instance
        {
            get
            {
                // If no instance is set, the getter creates a GameObject named after the class,
                // adds a Globals component to it and returns that component.
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(Globals).Name);
                    _instance = go.AddComponent<Globals>();
                }

                return _instance;
            }
        }

        public Pools Pools { get { return _pools; } }
        public EventManager EventManager { get { return _eventManager; } }
        public GameManager GameManager { get { return _gameManager; } }
        public AudioManager AudioManager { get { return _audioManager; } }
        public Player Player { get { return _player; } }
        public GridManager GridManager { get { return _gridManager; } }
        public Ascension Ascension { get { return _ascension; } }
        /// <summary>
        /// This is the only manager reference with a setter, so other code can swap the camera
        /// mover after initialisation.
        /// </summary>
        public CameraMovement CameraMovement { get { return _cameraMovement; } set { _cameraMovement = value; } }
        public FrameworkBindings FrameworkBindings { get; private set; }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }

            if (_instance != this)
            {
                // Destroy(this) removes only this component and leaves its GameObject in place.
                Destroy(this);
            }
            else
            {
                Init();
            }
        }

        private void Init()
        {
            // Serialized references take priority. Pools, EventManager, GameManager, AudioManager
            // and Ascension fall back to a search of this object's children, and Player,
            // GridManager and CameraMovement to a search of the loaded scene.
            if (_pools == null)
                _pools = GetComponentInChildren<Pools>();

            if (_eventManager == null)
                _eventManager = GetComponentInChildren<EventManager>();

            if (_gameManager == null)
                _gameManager = GetComponentInChildren<GameManager>();

            if (_audioManager == null)
                _audioManager = GetComponentInChildren<AudioManager>();

            if (_player == null)
                _player = FindObjectOfType<Player>();

            if (_gridManager == null)
                _gridManager = FindObjectOfType<GridManager>();

            if (_ascension == null)
                _ascension = GetComponentInChildren<Ascension>();

            if (_cameraMovement == null)
                _cameraMovement = FindObjectOfType<CameraMovement>();

            FrameworkBindings = new FrameworkBindings();

            // Runs in this exact sequence: pools, game manager, event manager, player, the
            // player's PerkManager, grid, UI manager, ascension, then audio. Any reference still
            // null here makes its call throw.
            _pools.Init();
            _gameManager.Init();
            _eventManager.Init();
            _player.Init();
            _player.PerkManager.Initialize();
            _gridManager.Init();
            UIManager.Instance.Init();
            _ascension.Init();
            _audioManager.Init();
        }
    }
}
