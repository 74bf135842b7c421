/*
 * Keeps the player's tool instances, builds each one from a template in the ToolList asset, and
 * pays out idle fish once a second. CreateTool copies the template's fields into a new tool and
 * appends it to playerTools, which UpgradeTool and UpdateContraptions then act on.
 * UpdateFishPerSecond adds to the running total that GenerateFish multiplies by the game and perk
 * multipliers each second. Rain events refresh the stats of every hook, trap and net.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    public class ToolManager : MonoBehaviour
    {
        /// <summary>
        /// Every tool made by CreateTool is appended here, whether or not save data was loaded into
        /// it.
        /// </summary>
        public List<ToolBase> playerTools = new List<ToolBase>();
        public delegate void HookUpgraded();
        public event HookUpgraded HookUpgradedEvent;

        public ToolList toolList;

        public decimal CombinedFPS { get => _combinedFPS; set => _combinedFPS = value; }
        public decimal CombinedFPT { get => _combinedFPT; set => _combinedFPT = value; }

        private decimal _combinedFPS;
        private decimal _combinedFPT;
        public decimal combinedFishPerSecond;
        public Inventory inventory;
        public Player player;
        /// <summary>
        /// Time of the last payout. It starts at 0, so the first payout comes once Time.time
        /// reaches 1 second.
        /// </summary>
        private float _eventTime;

        void Start()
        {
            player = GetComponentInParent<Player>();
            // Needs Globals and its EventManager to exist by the time Start runs.
            Systems.Globals.Instance.EventManager.rainEvent.EventUpdated += RainEvent_EventUpdated;
        }

        void Update()
        {
            GenerateFish();
        }

        // generate fish based on fish per second
        private void GenerateFish()
        {
            // Runs at most one payout per frame. Frames at 0.98 and 1.02 give a payout at 1.02,
            // and the next comes at 2.02 or later, because the overshoot is not carried over.
            if (Time.time - _eventTime >= 1)
            {
                // Each float multiplier is cast to decimal before multiplying. With 10 fish per
                // second, idle multiplier 2, lake multiplier 1.5 and the others at 1, the payout
                // is 30 fish.
                Systems.Globals.Instance.GameManager.AddFish(_combinedFPS * (decimal)Systems.Globals.Instance.GameManager.CurrentIdleFishMultiplier * (decimal)Systems.Globals.Instance.GameManager.CurrentLakeMultiplier * (decimal)Systems.Globals.Instance.GameManager.CurrentAscensionMultiplier * (decimal)Systems.Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist) * (decimal)Systems.Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine) * (decimal)Systems.Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet));
                _eventTime = Time.time;
            }
        }

        private void RainEvent_EventUpdated(bool started)
        {
            // The started flag is ignored, so rain starting and rain stopping both refresh the
            // three tackle types.
            UpdateContraptions(ToolBase.Tool.FishNet, ToolBase.Tool.FishTrap, ToolBase.Tool.FishHook);
        }

        // Creates a tool copy from the ToolList
        public ToolBase CreateTool(ToolBase.Tool type, GridSlot slot, Data.ToolData data = null)
        {
            ToolBase tool = null;
            ToolBase toolInfo = null;

            // The type must be one of the six cases below and must have a matching template in
            // toolList. Otherwise tool or toolInfo stays null when the field copying below runs.
            switch (type)
            {
                case ToolBase.Tool.FishHook:
                    tool = new FishHook(GetTackleInfo(ToolBase.Tool.FishHook));
                    toolInfo = GetTackleInfo(ToolBase.Tool.FishHook);
                    break;
                case ToolBase.Tool.FishTrap:
                    tool = new FishTrap(GetTackleInfo(ToolBase.Tool.FishTrap));
                    toolInfo = GetTackleInfo(ToolBase.Tool.FishTrap);
                    break;
                case ToolBase.Tool.FishNet:
                    tool = new FishNet(GetTackleInfo(ToolBase.Tool.FishNet));
                    toolInfo = GetTackleInfo(ToolBase.Tool.FishNet);
                    break;
                case ToolBase.Tool.FishVacuum:
                    tool = new FishVacuum(GetContraptionInfo(ToolBase.Tool.FishVacuum));
                    toolInfo = GetContraptionInfo(ToolBase.Tool.FishVacuum);
                    break;
                case ToolBase.Tool.Amplifier:
                    tool = new Amplifier(GetContraptionInfo(ToolBase.Tool.Amplifier));
                    toolInfo = GetContraptionInfo(ToolBase.Tool.Amplifier);
                    break;
                case ToolBase.Tool.Humidifier:
                    tool = new Humidifier(GetContraptionInfo(ToolBase.Tool.Humidifier));
                    toolInfo = GetContraptionInfo(ToolBase.Tool.Humidifier);
                    break;
            }

            // These assignments give each tool its own copy of the template values. Later changes
            // to one tool's fields leave the template and the other tools unchanged.
            tool.toolType = toolInfo.toolType;
            tool.toolName = toolInfo.toolName;
            tool.description = toolInfo.description;
            tool.toolNameKey = toolInfo.toolNameKey;
            tool.descriptionKey = toolInfo.descriptionKey;
            tool.icon = toolInfo.icon;
            tool.slotsAllowed = toolInfo.slotsAllowed;
            tool.baseCost = toolInfo.baseCost;
            tool.costMultiplier = toolInfo.costMultiplier;
            tool.lakeRequirement = toolInfo.lakeRequirement;

            // Sets level-1 defaults first, so Load, which runs after this, can replace them with
            // saved values.
            tool.LastUpgradeCost = (decimal)tool.baseCost;
            tool.CurrentLevel = 1;
            tool.Slot = slot;

            if (data != null)
            {
                tool.Load(data);
            }

            playerTools.Add(tool);
            return tool;
        }

        // Gets tool info based on the provided tool type, both on ToolList scriptable object
        private FishingTackleBase GetTackleInfo(ToolBase.Tool type)
        {
            // Any type outside the three tackle types skips the search, logs a warning and returns
            // null. If two entries share a type, the first one in the list wins.
            if (type == ToolBase.Tool.FishHook || type == ToolBase.Tool.FishTrap || type == ToolBase.Tool.FishNet)
            {
                foreach (FishingTackleBase tool in toolList.fishingTackleList)
                {
                    if (tool.toolType == type)
                    {
                        return tool;
                    }
                }
            }

            Debug.LogWarning("ToolManager: Tooltype " + type + " could not be found.");
            return null;
        }

        // Gets contraption info based on the provided tool type
        private ContraptionBase GetContraptionInfo(ToolBase.Tool type)
        {
            if (type == ToolBase.Tool.FishVacuum || type == ToolBase.Tool.Amplifier || type == ToolBase.Tool.Humidifier)
            {
                foreach (ContraptionBase tool in toolList.contraptionList)
                {
                    if (tool.toolType == type)
                    {
                        return tool;
                    }
                }
            }

            Debug.LogWarning("ToolManager: Tooltype " + type + " could not be found.");
            return null;
        }

        public void UpgradeTool(ToolBase tool)
        {
            // The event fires before Upgrade runs, so subscribers see the hook at its old level.
            // Tools of other types upgrade without raising it.
            if (HookUpgradedEvent != null && tool is FishHook)
            {
                HookUpgradedEvent();
            }
            tool.Upgrade();
        }

        public void UpdateContraptions(params ToolBase.Tool[] args)
        {
            // Every tool whose type matches any of the arguments is refreshed. A type passed twice
            // refreshes its tools twice.
            for (int i = 0; i < args.Length; i++)
            {
                foreach (ToolBase tool in playerTools)
                {
                    if (tool.toolType == args[i])
                    {
                        tool.UpdateStats();
                    }
                }
            }
        }

        public void UpdateFishPerSecond(decimal value)
        {
            // This only adds to the total, so a negative value lowers it. GenerateFish reads the
            // result at its next one-second payout.
            _combinedFPS += value;
        }
    }
}
