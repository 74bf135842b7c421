/// <summary>
/// Maintains the superclasses for all instances of this service.
/// Developers should take these superclasses and modify them
/// as events fire to customize specific response behavior.
/// </summary>
public class Ads
{
    /// <summary>
    /// Callbacks for possible reward earned dialog
    /// </summary>
    public virtual RewardedVideoAdCallback AdCallback { get { return null; } }

    /// <summary>
    /// Callbacks for AdRequest related events
    /// </summary>
    public virtual RewardedVideoRequestCallback AdRequestCallback { get { return null; } }

    /// <summary>
    /// Returns false if we are already caching a rewarded ad
    /// </summary>
    public virtual bool CanShowRewarded
    {
        // The base class always returns true, and both callbacks return null. A subclass must
        // override this to refuse a new request.
        get { return true; }
    }

    /// <summary>
    /// If we are currently displaying a rewarded ad
    /// </summary>
    public virtual bool ShowingRewardedAd { get; protected set; }

    /// <summary>
    /// Requests an ad video to show.
    /// Preferably requests ahead of time so that it shows immediately when ShowVideo is called
    /// </summary>
    public virtual void RequestVideo()
    {
    }

    /// <summary>
    /// Plays an ad video if available
    /// </summary>
    public virtual void ShowVideo()
    {
    }
}
