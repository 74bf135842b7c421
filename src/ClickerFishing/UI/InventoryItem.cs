/*
 * One buyable tool slot in the inventory bar. In Awake it looks up its tool definition by toolType
 * to get the cost, icon and lake requirement, and on each enable it rechecks whether that lake
 * requirement is met. Each frame it fades the icon according to whether the player can afford the
 * tool. Dragging it onto an empty water grid slot creates the tool there and deducts its cost.
 * Dropping it on an occupied water slot opens the salvage panel instead. A click without a drag
 * opens the tool's info panel and raises ItemSelectedEvent.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class InventoryItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public delegate void ItemSelected();
        /// <summary>
        /// Raised only by a click on an unlocked item that is not being dragged.
        /// </summary>
        public event ItemSelected ItemSelectedEvent;

        public ToolBase.Tool toolType;
        public string itemName;
        public Sprite icon;
        /// <summary>
        /// True from a successful drag start until the drop is handled. It also gates OnDrag,
        /// OnEndDrag and OnPointerClick.
        /// </summary>
        public bool draggingInventoryItem;
    
        public bool Unlocked => _unlocked;

        private Image _image;
        private GameObject dragObject;
        private ToolManager _contraptionManager;
        private GridManager _gridManager;
        private InputManager _input;
        private TextMeshProUGUI _costText;
        /// <summary>
        /// Price checked when a drag starts and deducted on placement. It starts at the tool's base
        /// cost and can be rescaled by UpdateInfo.
        /// </summary>
        private float _toolCost;
        private float _toolLakeRequirement;
        private AudioSource _gridAudioSource;
    
        [SerializeField] private AudioClip _clip;

        private Color _color;

        private bool _unlocked;
    
        /// <summary>
        /// Caches the scene managers and the image's original colour, which Update reuses for both
        /// the opaque and faded states. Then it loads the tool data. Because
        /// GetRelatedContraptionInfo reads _contraptionManager and _costText, it has to run after
        /// they are assigned.
        /// </summary>
        void Awake()
        {
            _costText = GetComponentInChildren<TextMeshProUGUI>(true);
            _contraptionManager = FindObjectOfType<ToolManager>();
            _gridManager = FindObjectOfType<GridManager>();
            _image = GetComponent<Image>();
            _color = _image.color;
            _input = FindObjectOfType<InputManager>();
            _gridAudioSource = _gridManager.GetComponent<AudioSource>();

            GetRelatedContraptionInfo();
        }

        /// <summary>
        /// Re-evaluated each time the item becomes active, so an item can become locked again if
        /// highestLakeReached drops below its requirement. For example, a requirement of 3 is
        /// unlocked at lake 3 or higher.
        /// </summary>
        void OnEnable()
        {
            if(!_unlocked)
            {
                if(_toolLakeRequirement <=
                Global.Instance.CurrentGameData.lakeData.highestLakeReached)
                {
                    _unlocked = true;
                }
            }
            else 
            {
                if(_toolLakeRequirement >
                Global.Instance.CurrentGameData.lakeData.highestLakeReached)
                {
                    _unlocked = false;
                }
            }
            
        }

        /// <summary>
        /// Multiplies the current cost by the FishyDeals perk multiplier and rounds to a whole
        /// number. For example, 100 × 0.9 gives 90. Each call starts from the current cost, not
        /// from the base cost.
        /// </summary>
        public void UpdateInfo()
        {
            _toolCost = Mathf.RoundToInt(_toolCost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals));
        }

        /// <summary>
        /// Unlocked items show full alpha when affordable and 0.5 alpha when not. Locked items
        /// become fully transparent and hide their cost text.
        /// </summary>
        void Update()
        {
            if(_unlocked)
            {
                if(Globals.Instance.GameManager.GetFishCollected() >= (decimal)_toolCost)
                {
                    _image.color = new Color(_color.r, _color.g, _color.b, 1f);
                    _costText.enabled = true;
                }
                else
                {
                    _image.color = new Color(_color.r, _color.g, _color.b, 0.50f);
                    _costText.enabled = true;
                }
            }
            else
            {
                _image.color = Color.clear;
                _costText.enabled = false;
            }
        }

        /// <summary>
        /// Hook, trap and net are searched in the fishing tackle list. Vacuum, amplifier and
        /// humidifier are searched in the contraption list. If several entries share the type, the
        /// last match is kept.
        /// </summary>
        void GetRelatedContraptionInfo()
        {
            ToolBase relatedTool = null;

            if(toolType == ToolBase.Tool.FishHook || toolType == ToolBase.Tool.FishTrap || toolType == ToolBase.Tool.FishNet)
            {
                foreach(var fishingTackleTool in _contraptionManager.toolList.fishingTackleList)
                {
                    if(fishingTackleTool.toolType == toolType)
                    {
                        relatedTool = fishingTackleTool;
                    }
                }
            }
            else if(
                toolType == ToolBase.Tool.FishVacuum || toolType == ToolBase.Tool.Amplifier || toolType == ToolBase.Tool.Humidifier)
            {
                foreach(var contraptionTool in _contraptionManager.toolList.contraptionList)
                {
                    if(contraptionTool.toolType == toolType)
                    {
                        relatedTool = contraptionTool;
                    }
                }
            }
        
            _toolCost = relatedTool.baseCost;
            _costText.text = NumberFormatter.FormatNumber((decimal)_toolCost);
            _image.sprite = relatedTool.icon;
            _toolLakeRequirement = relatedTool.lakeRequirement;
        }

        /// <summary>
        /// A drag starts only for an unlocked, affordable item. It tells InputManager that an
        /// inventory drag is in progress and spawns a bare sprite on the UI sorting layer at the
        /// pointer's world position.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_unlocked) return;
            
            if (Globals.Instance.GameManager.GetFishCollected() < (decimal)_toolCost) return;
            
            Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, "PickupContraption07", AudioManager.AudioType.Effects);
            _input.draggingInventory = true;
            draggingInventoryItem = true;
            dragObject = new GameObject(toolType.ToString());
            
            var render = dragObject.AddComponent<SpriteRenderer>();
            render.sprite = _image.sprite;
            render.sortingLayerName = "UI";
            render.sortingOrder = 2;

            var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Flattening z to 0 keeps the sprite on the 2D plane instead of at the camera's depth.
            pos.z = 0;
                
            dragObject.transform.position = pos;
        }

        /// <summary>
        /// Moves the drag sprite to follow the pointer in world space. It does nothing if the drag
        /// was refused in OnBeginDrag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!draggingInventoryItem) return;
            
            var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            
            dragObject.transform.position = pos;
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggingInventoryItem)
            {
                _input.draggingInventory = false;
                
                Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var origin = new Vector2(screenPos.x, screenPos.y);
                
                // A zero direction makes this a point test under the pointer, limited to the
                // layers in the given mask.
                var hit = Physics2D.Raycast(origin, Vector2.zero, 1f, 2048);

                if (hit)
                {
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                    {
                        var slot = hit.transform.GetComponent<GridSlot>();

                        // Only shallow and deep water slots can hold a tool. Any other slot just
                        // plays the rejection sound.
                        if (slot.type != GridManager.SlotType.ShallowWater && slot.type != GridManager.SlotType.DeepWater)
                        {
                            Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);
                        }
                        else
                        {
                            if (!slot.hasContraption)
                            {
                                // Fish are deducted using _toolCost, the price shown and checked
                                // when the drag began.
                                var newContraption = _contraptionManager.CreateTool(toolType, slot);
                                _gridManager.PlaceContraptionToSlot(slot, newContraption);
                                
                                //Decrease Fish here
                                Globals.Instance.GameManager.DecreaseFishCollected((decimal) _toolCost);
                                Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, "ReleaseContraption16", AudioManager.AudioType.Effects);
                            }
                            else
                            {
                                Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);
                                // An occupied water slot is not replaced. The salvage panel opens
                                // for that slot and this item.
                                UIManager.Instance.contraptionPanel.salvagePanel.OpenSalvagePanel(slot, this);
                            }
                        }
                    }
                    else
                    {
                        Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);
                    }
                }
                
                // The drag sprite is destroyed and the flag cleared whatever the drop hit,
                // including a miss.
                Destroy(dragObject);
                draggingInventoryItem = false;
            }
        }

        /// <summary>
        /// Clicks during a drag are ignored, so the end of a drag does not also count as a
        /// selection.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_unlocked) return;
            if (draggingInventoryItem) return;
                
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Open(toolType);
            _gridAudioSource.clip = _clip;
            Globals.Instance.AudioManager.PlayAudio(_gridAudioSource, false);
                
            ItemSelectedEvent?.Invoke();
        }
    }
}
