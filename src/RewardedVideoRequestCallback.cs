using System;
using FyberPlugin;

/// <summary>
/// Callbacks of an ad request. AdAvailableEvent is raised with the format of the ad once a
/// requested ad is loaded and can be shown.
/// </summary>
public class RewardedVideoRequestCallback
{
    public event Action<AdFormat> AdAvailableEvent;

    public void OnAdAvailable(AdFormat format)
    {
        if (AdAvailableEvent != null)
        {
            AdAvailableEvent(format);
        }
    }
}
