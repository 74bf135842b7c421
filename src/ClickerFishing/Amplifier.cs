using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
	[System.Serializable]
	public class Amplifier : ContraptionBase
	{
		public Amplifier()
		{
		}

		public Amplifier(ContraptionBase toolInfo)
		{
			baseLevelBoost = toolInfo.baseLevelBoost;
			levelBoostChange = toolInfo.levelBoostChange;

			direction = toolInfo.direction;
			verticalRange = toolInfo.verticalRange;
			horizontalRange = toolInfo.horizontalRange;
		}

		public override void Selected()
		{
			base.Selected();

			// Only vacuums and humidifiers in range get a pooled effect, since they are the tools
			// this device boosts.
			foreach (GridSlot slot in _gridsInRange)
			{
				if (slot.tool is FishVacuum || slot.tool is Humidifier)
				{
					slot.VisualEffect = Globals.Instance.Pools.ToolEffectPool.GetEffectByType(this.toolType);
					slot.VisualEffect.transform.position = slot.transform.position;
					slot.VisualEffect.gameObject.SetActive(true);
				}
			}
		}

		public override void Deselected()
		{
			base.Deselected();

			foreach (GridSlot slot in _gridsInRange)
			{
				if (slot.tool is FishVacuum || slot.tool is Humidifier)
				{
					// Hands each effect taken in Selected back to the pool so effects are not
					// leaked between selections, and lets go of it.
					Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(slot.VisualEffect);
					slot.VisualEffect = null;
				}
			}
		}

		public override void UpdateStats()
		{
			// Every slot in range first loses its old rounded boost, so the later add leaves no
			// double counting; e.g. old boost 3, new 5 gives a net change of +2.
			foreach (GridSlot slot in _gridsInRange)
			{
				//Just remove what the grid was getting and get ready to recalc it 
				slot.slotContraptionLevelBoost -= Mathf.RoundToInt((float)_currentLevelBoost);

				if (slot.tool != null && slot.tool is FishVacuum || slot.tool is Humidifier)
				{
					slot.tool.UpdateStats();
				}
			}

			// A deactivated device contributes zero boost, so nearby tools drop back to their
			// unboosted level.
			if (_state == ToolBase.State.Deactivated)
			{
				_activeLevel = 0;
			}
			else
			{
				GetActiveLevel();
			}

			// Boost is the base boost times the active level, e.g. 2 × level 3 = 6, before the
			// perk multiplier in AddMultipliers.
			_currentLevelBoost = baseLevelBoost * _activeLevel;

			AddMultipliers();
			CalculateNewPrice();

			foreach (GridSlot slot in _gridsInRange)
			{
				//Add back what it would have been getting and then update the grid
				slot.slotContraptionLevelBoost += Mathf.RoundToInt((float)_currentLevelBoost);

				// Tools are refreshed after the new boost is added so their stats use the updated
				// slot level.
				if (slot.tool != null && slot.tool is FishVacuum || slot.tool is Humidifier)
				{
					slot.tool.UpdateStats();
				}
			}

			base.UpdateStats();
		}

		public override void AddMultipliers()
		{
			// The Overclocking perk scales the boost and the result is rounded to a whole level.
			_currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Overclocking));

			base.AddMultipliers();
		}

		protected override int GetActiveLevel()
		{
			_activeLevel = _currentLevel;
			return _activeLevel;
		}
	}
}
