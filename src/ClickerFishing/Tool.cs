/*
 * Base class for tools placed in grid slots: it holds level, price, slot and activation state,
 * charges and levels up on Upgrade, and computes the level-based tier multiplier. Activate and
 * Deactivate set the state and then call UpdateStats. Subclasses override UpdateStats to recompute
 * output through AddMultipliers and CalculateNewPrice, then call back into this version to settle
 * Normal or Boosted. Load restores only the level and the last upgrade cost from ToolData.
 */
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using System;
using UnityEngine;

namespace ClickerFishing
{
    [Serializable]
    public class ToolBase
    {
        public enum SlotsAllowed { Null, Shallow, Deep, Both }
        public enum Tool { Null, FishHook, FishTrap, FishNet, FishVacuum, Amplifier, Humidifier }
        public enum State { Null, Normal, Boosted, Deactivated }


        public string toolName;
        public string toolNameKey;
        public string description;
        public string descriptionKey;
        public Tool toolType;
        public Sprite icon;
        public SlotsAllowed slotsAllowed;

        public int baseCost;
        public float costMultiplier;
        public float lakeRequirement;

        protected int _currentLevel;
        /// <summary>
        /// Level actually used for output, as set by subclasses: the tracked level plus any slot
        /// boost, or 0 while deactivated.
        /// </summary>
        protected int _activeLevel;
        protected decimal _currentCost;
        protected decimal _lastUpgradeCost;
        protected bool _isActive;
        protected GridSlot _slot;
        protected State _state;
        protected int _tierMultiplier = 1;
        

        public State CurrentState
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
        // a public pointer back to the slot it's sitting in
        public GridSlot Slot
        {
            get
            {
                return _slot;
            }
            set
            {
                _slot = value;
            }
        }

        public int CurrentLevel
        {
            get
            {
                return _currentLevel;
            }
            set
            {
                _currentLevel = value;
            }
        }

        public int ActiveLevel
        {
            get
            {
                return _activeLevel;
            }
        }

        public decimal CurrentCost
        {
            get
            {
                return _currentCost;
            }
            set
            {
                _currentCost = value;
            }
        }

        public decimal LastUpgradeCost
        {
            get
            {
                return _lastUpgradeCost;
            }
            set
            {
                _lastUpgradeCost = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
        }
        /// <summary>
        /// Base: Description
        /// Adds <material="contraptionInfo">{0}</material> around description text and displays this by default. Can be overriden to add formatting variables.
        /// </summary>
        public virtual string FormattedDescription
        {
            get
            {
                string formattedDescription = string.Format("<material=\"contraptionInfo\">{0}</material>", Language.Get(descriptionKey));
                return formattedDescription; 
            }
        }

        public virtual void Activate()
        {
            // The state is set before UpdateStats because overrides read _state to decide the
            // active level.
            _isActive = true;
            _state = State.Normal;
            UpdateStats();
        }

        public virtual void Deactivate()
        {
            _isActive = false;
            _state = State.Deactivated;
            UpdateStats();
        }

        public virtual void Upgrade()
        {
            // Charges the current price before the level rises and keeps it as the last upgrade
            // cost; the slot then stores the updated tool data.
            Globals.Instance.GameManager.DecreaseFishCollected(_currentCost);
            _lastUpgradeCost = _currentCost;
            _currentLevel++;
            _slot.StashToolData(this);
        }

        public virtual int CalculateTierMultiplier()
        {
            int multiplier = 1;
            // Adds one per full ten levels. Example: level 25 passes i = 10 and i = 20, giving 3,
            // or 4 with a whirlpool. Levels 0 to 9 give 1.
            for(int i = 10; _currentLevel >= i; i += 10)
            {
                multiplier++;
            }
            if (Slot.hasWhirlpool)
            {
                multiplier++;
            }
            return multiplier;
        }

        public virtual void Destroy()
        {
            Deactivate();
        }

        public virtual void UpdateStats()
        {
            if(_state != State.Deactivated)
            {
                _state = State.Normal;
            }
            // Boosted replaces Normal when a slot boost lifts the active level above the tracked
            // level. A deactivated tool has active level 0, so it stays Deactivated.
            if (_currentLevel < _activeLevel)
            {
                _state = State.Boosted;
            }
           
        }
        public virtual void AddMultipliers() { }

        public virtual void CalculateNewPrice() { }

        public virtual void Selected()
        {
            Globals.Instance.AudioManager.PlayAudio(_slot.gridAudioSource, "ContraptionSelect09", AudioManager.AudioType.Effects);
        }

        public virtual void Deselected()
        {
        }

        /// <summary>
        /// Price and output are not restored here; they are only recomputed by UpdateStats or
        /// CalculateNewPrice.
        /// </summary>
        public virtual void Load(ToolData data)
        {
            _currentLevel = data.currentLevel;
            _lastUpgradeCost = data.lastUpgradeCost;
        }
    }
}
