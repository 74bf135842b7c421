using FyberPlugin;

/// <summary>
/// Owns the ad service the game uses. Global creates it once at start.
/// </summary>
public class AdManager
{
    public Ads Ads { get; private set; }

    public AdManager()
    {
        Ads = new FyberAds();
    }

    /// <summary>
    /// Hands the player's consent to personalised ads on to the ad network.
    /// </summary>
    public void SetUserConsent(bool consent)
    {
        RewardedVideoNetwork.SetUserConsent(consent);
    }
}
