using FyberPlugin;

/// <summary>
/// Rewarded videos through the Fyber network. One video is cached at a time: a request is sent
/// only while none is loading, loaded or playing, and showing uses the cached video up.
/// </summary>
public class FyberAds : Ads
{
    private readonly RewardedVideoAdCallback _adCallback = new RewardedVideoAdCallback();
    private readonly RewardedVideoRequestCallback _adRequestCallback = new RewardedVideoRequestCallback();

    private bool _requesting;
    private bool _videoLoaded;

    public override RewardedVideoAdCallback AdCallback { get { return _adCallback; } }

    public override RewardedVideoRequestCallback AdRequestCallback { get { return _adRequestCallback; } }

    /// <summary>
    /// True only while a loaded video waits to be shown; false while one is still being fetched.
    /// </summary>
    public override bool CanShowRewarded
    {
        get { return _videoLoaded && !ShowingRewardedAd; }
    }

    public override void RequestVideo()
    {
        if (_requesting || _videoLoaded || ShowingRewardedAd)
        {
            return;
        }
        _requesting = true;
        RewardedVideoNetwork.Request(VideoAvailable);
    }

    public override void ShowVideo()
    {
        if (!CanShowRewarded)
        {
            return;
        }
        _videoLoaded = false;
        ShowingRewardedAd = true;
        RewardedVideoNetwork.Show(VideoFinished);
    }

    private void VideoAvailable(AdFormat format)
    {
        _requesting = false;
        _videoLoaded = true;
        _adRequestCallback.OnAdAvailable(format);
    }

    private void VideoFinished(AdResult result)
    {
        // Cleared before the listeners run, so they already see no video playing or loaded.
        ShowingRewardedAd = false;
        _adCallback.OnAdFinished(result);
    }
}
