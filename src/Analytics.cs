/// <summary>
/// Wraps an analytics service as a generic service.
/// Some functions are repurposed to be more useful in this game,
/// and are based off oficial Unity analytics
/// https://unionassets.com/blog/how-to-use-unity-analytics-and-google-analytics-in-your-mobile-game-529
/// </summary>
public class Analytics
{
    /// <summary>
    /// Every method here has an empty body, so a plain Analytics object records nothing; events
    /// only take effect through a subclass override, such as the UnityAnalytics object
    /// FrameworkBindings assigns to its Analytics property.
    /// </summary>
    public virtual void LevelComplete(int level)
    {
    }
    
    public virtual void TutorialStart()
    {
    }

    public virtual void TutorialStep(int stepIndex)
    {
    }

    public virtual void TutorialComplete()
    {
    }
    
    public virtual void ScreenVisit(string screenName)
    {
    }

    /// <summary>
    /// Most of these events take landsTransformed as an argument, so overrides can attach the
    /// player's land count to nearly every report.
    /// </summary>
    public virtual void IdleAnimalsOpened(bool hadGameInstalled, int landsTransformed)
    {
    }

    public virtual void InAppPurchase(string iapID, int landsTransformed)
    {
    }

    /// <summary>
    /// FirstIAP, SecondIAP and ThirdIAP take the same arguments as InAppPurchase; nothing here
    /// tracks purchase order, so the caller picks the ordinal.
    /// </summary>
    public virtual void FirstIAP(string iapID, int landsTransformed)
    {
    }

    public virtual void SecondIAP(string iapID, int landsTransformed)
    {
    }

    public virtual void ThirdIAP(string iapID, int landsTransformed)
    {
    }

    public virtual void Fishbowl(int fishbowlCount, int goldGained, int landsTransformed)
    {
    }

    /// <summary>
    /// The tier and starter bundle methods take no purchase ID, so the method called is the only
    /// thing telling them apart.
    /// </summary>
    public virtual void Tier1IAP(int landsTransformed)
    {
    }

    public virtual void Tier2IAP(int landsTransformed)
    {
    }

    public virtual void Tier3IAP(int landsTransformed)
    {
    }

    public virtual void Tier4IAP(int landsTransformed)
    {
    }

    public virtual void StarterBundleIAP(int landsTransformed)
    {
    }

    public virtual void BypassTimer(int bypassCount, int landsTransformed)
    {
    }

    public virtual void Rain(int amount, int landsTransformed)
    {
    }

    public virtual void TimeSkip(int amount, int landsTransformed)
    {
    }

    public virtual void LandTransformed(int count)
    {
    }
    
    public virtual void Ascend(int ascensionCount, float ascensionMultiplier, int landsTransformed, int currentLevel)
    {
    }
    
    public virtual void UnlockPerkEarly(string perkID, int landsTransformed)
    {
    }

    public virtual void PerkUpgrade(string perkID, int perkLevel, int landsTransformed)
    {
    }
}
