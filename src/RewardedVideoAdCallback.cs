using System;
using FyberPlugin;

/// <summary>
/// Callbacks of a shown rewarded video. AdFinishedEvent is raised once when the video closes; its
/// Message tells whether it was watched to the end ("CLOSE_FINISHED").
/// </summary>
public class RewardedVideoAdCallback
{
    public event Action<AdResult> AdFinishedEvent;

    public void OnAdFinished(AdResult result)
    {
        if (AdFinishedEvent != null)
        {
            AdFinishedEvent(result);
        }
    }
}
