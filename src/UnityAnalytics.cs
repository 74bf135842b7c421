/*
 * Turns each analytics call into one named custom event. Each override packs its arguments into a
 * dictionary keyed by parameter name, and Send passes the event name and that dictionary to the
 * engine's analytics CustomEvent. Events with the same payload reuse IapData or LandsData, so
 * those groups always send the same keys. Most events also carry landsTransformed next to their
 * own values.
 */
using System.Collections.Generic;

/// <summary>
/// Sends the game's analytics events to the engine's analytics service, each as a custom event
/// carrying its values. ScreenVisit is not sent by the game, so it is left to the base class.
/// </summary>
public class UnityAnalytics : Analytics
{
    public override void LevelComplete(int level)
    {
        Send("level_complete", new Dictionary<string, object> { { "level", level } });
    }

    public override void TutorialStart()
    {
        // Events without values still send an empty dictionary, never null.
        Send("tutorial_start", new Dictionary<string, object>());
    }

    public override void TutorialStep(int stepIndex)
    {
        // The dictionary keys are the parameter names the event carries, so renaming a key changes
        // the data that is recorded.
        Send("tutorial_step", new Dictionary<string, object> { { "stepIndex", stepIndex } });
    }

    public override void TutorialComplete()
    {
        Send("tutorial_complete", new Dictionary<string, object>());
    }

    public override void IdleAnimalsOpened(bool hadGameInstalled, int landsTransformed)
    {
        Send("idle_animals_opened", new Dictionary<string, object> { { "hadGameInstalled", hadGameInstalled }, { "landsTransformed", landsTransformed } });
    }

    public override void InAppPurchase(string iapID, int landsTransformed)
    {
        Send("in_app_purchase", IapData(iapID, landsTransformed));
    }

    /// <summary>
    /// FirstIAP, SecondIAP and ThirdIAP send the same payload as InAppPurchase under different
    /// event names. This class does not decide which ordinal applies; the caller picks the method.
    /// </summary>
    public override void FirstIAP(string iapID, int landsTransformed)
    {
        Send("first_iap", IapData(iapID, landsTransformed));
    }

    public override void SecondIAP(string iapID, int landsTransformed)
    {
        Send("second_iap", IapData(iapID, landsTransformed));
    }

    public override void ThirdIAP(string iapID, int landsTransformed)
    {
        Send("third_iap", IapData(iapID, landsTransformed));
    }

    public override void Fishbowl(int fishbowlCount, int goldGained, int landsTransformed)
    {
        Send("fishbowl", new Dictionary<string, object> { { "fishbowlCount", fishbowlCount }, { "goldGained", goldGained }, { "landsTransformed", landsTransformed } });
    }

    public override void Tier1IAP(int landsTransformed)
    {
        Send("tier1_iap", LandsData(landsTransformed));
    }

    public override void Tier2IAP(int landsTransformed)
    {
        Send("tier2_iap", LandsData(landsTransformed));
    }

    public override void Tier3IAP(int landsTransformed)
    {
        Send("tier3_iap", LandsData(landsTransformed));
    }

    public override void Tier4IAP(int landsTransformed)
    {
        Send("tier4_iap", LandsData(landsTransformed));
    }

    public override void StarterBundleIAP(int landsTransformed)
    {
        Send("starter_bundle_iap", LandsData(landsTransformed));
    }

    public override void BypassTimer(int bypassCount, int landsTransformed)
    {
        Send("bypass_timer", new Dictionary<string, object> { { "bypassCount", bypassCount }, { "landsTransformed", landsTransformed } });
    }

    public override void Rain(int amount, int landsTransformed)
    {
        Send("rain", new Dictionary<string, object> { { "amount", amount }, { "landsTransformed", landsTransformed } });
    }

    public override void TimeSkip(int amount, int landsTransformed)
    {
        Send("time_skip", new Dictionary<string, object> { { "amount", amount }, { "landsTransformed", landsTransformed } });
    }

    /// <summary>
    /// Unlike the other land-related events, this one sends its value under the key count, not
    /// landsTransformed.
    /// </summary>
    public override void LandTransformed(int count)
    {
        Send("land_transformed", new Dictionary<string, object> { { "count", count } });
    }

    public override void Ascend(int ascensionCount, float ascensionMultiplier, int landsTransformed, int currentLevel)
    {
        // ascensionMultiplier is the only float value any event sends; the rest are ints, strings
        // or a bool.
        Send("ascend", new Dictionary<string, object> { { "ascensionCount", ascensionCount }, { "ascensionMultiplier", ascensionMultiplier }, { "landsTransformed", landsTransformed }, { "currentLevel", currentLevel } });
    }

    public override void UnlockPerkEarly(string perkID, int landsTransformed)
    {
        Send("unlock_perk_early", new Dictionary<string, object> { { "perkID", perkID }, { "landsTransformed", landsTransformed } });
    }

    public override void PerkUpgrade(string perkID, int perkLevel, int landsTransformed)
    {
        Send("perk_upgrade", new Dictionary<string, object> { { "perkID", perkID }, { "perkLevel", perkLevel }, { "landsTransformed", landsTransformed } });
    }

    /// <summary>
    /// Shared by the four IAP events, so a key change here changes all four of them at once.
    /// </summary>
    private static Dictionary<string, object> IapData(string iapID, int landsTransformed)
    {
        return new Dictionary<string, object> { { "iapID", iapID }, { "landsTransformed", landsTransformed } };
    }

    /// <summary>
    /// Shared by the Tier1 to Tier4 and StarterBundle events, which differ only in their event
    /// name.
    /// </summary>
    private static Dictionary<string, object> LandsData(int landsTransformed)
    {
        return new Dictionary<string, object> { { "landsTransformed", landsTransformed } };
    }

    /// <summary>
    /// Every event goes through here. The AnalyticsResult returned by CustomEvent is discarded, so
    /// callers get nothing back.
    /// </summary>
    private static void Send(string eventName, Dictionary<string, object> data)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
    }
}
