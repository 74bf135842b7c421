// Stand-in for the Fyber rewarded-video ad network (not the SDK): a request answers available a frame later; a shown video plays for a few seconds of game time, then closes finished.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat
    {
        REWARDED_VIDEO,
        VIDEO,
    }

    public class AdResult
    {
        public AdResult(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The stand-in network: one rewarded video at a time, answered through the frame loop.
    /// </summary>
    public static class RewardedVideoNetwork
    {
        /// <summary>Game seconds a shown video plays.</summary>
        public const float VideoLength = 3f;

        private static Action<AdFormat> _requester;
        private static float _requestTime;
        private static bool _videoReady;
        private static Action<AdResult> _viewer;
        private static float _videoEnd;
        private static string _closeMessage;

        public static void SetUserConsent(bool consent)
        {
            Engine.Report("Ad: user consent " + (consent ? "given" : "withdrawn"));
        }

        /// <summary>Asks for a rewarded video; onAvailable gets REWARDED_VIDEO on the next frame.</summary>
        public static void Request(Action<AdFormat> onAvailable)
        {
            Engine.Report("Ad: rewarded video requested");
            _requester = onAvailable;
            _requestTime = Time.time;
        }

        /// <summary>Plays the loaded video; onFinished gets its result when it closes.</summary>
        public static void Show(Action<AdResult> onFinished)
        {
            _viewer = onFinished;
            if (!_videoReady)
            {
                Engine.Report("Ad: no rewarded video loaded to show");
                _closeMessage = "ERROR";
                _videoEnd = Time.time;
                return;
            }
            _videoReady = false;
            _closeMessage = "CLOSE_FINISHED";
            _videoEnd = Time.time + VideoLength;
            Engine.Report("Ad: playing rewarded video (" + VideoLength + " s)");
        }

        // Called by the engine stand-in once a frame, before Update.
        private static void Step()
        {
            if (_requester != null && Time.time > _requestTime)
            {
                Action<AdFormat> requester = _requester;
                _requester = null;
                _videoReady = true;
                Engine.Report("Ad: rewarded video available");
                requester(AdFormat.REWARDED_VIDEO);
            }
            if (_viewer != null && Time.time >= _videoEnd)
            {
                Action<AdResult> viewer = _viewer;
                _viewer = null;
                Engine.Report("Ad: rewarded video " + (_closeMessage == "CLOSE_FINISHED" ? "finished" : "not shown") + " (" + _closeMessage + ")");
                viewer(new AdResult(_closeMessage));
            }
        }

        // Called by Engine.Reset.
        private static void Reset()
        {
            _requester = null;
            _viewer = null;
            _videoReady = false;
        }
    }
}
