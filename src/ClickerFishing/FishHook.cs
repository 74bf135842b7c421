/*
 * Fish hook tackle: the copy constructor takes the four rate values from another tackle, and the
 * multiplier step scales both current rates by the WigglierWorms perk.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
	[System.Serializable]
	public class FishHook : FishingTackleBase
	{
		public FishHook()
		{
		}

		public FishHook(FishingTackleBase toolInfo)
		{
			basefishPerTap = toolInfo.basefishPerTap;
			basefishPerSecond = toolInfo.basefishPerSecond;
			fishPerSecondChange = toolInfo.fishPerSecondChange;
			fishPerTapChange = toolInfo.fishPerTapChange;
		}

		public override void Upgrade()
		{		
			base.Upgrade();
		}

		public override void UpdateStats()
		{
			base.UpdateStats();		
		}

		/// <summary>
		/// Both rates get the same perk factor before the base applies its own; for example 5 per
		/// tap with a factor of 2 becomes 10.
		/// </summary>
		public override void AddMultipliers()
		{
			_currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WigglierWorms);
			_currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WigglierWorms);

			base.AddMultipliers();
	    }
	}
}
