/*
 * Serializable event timing state: tapping-event countdown and progress, daily tapping-event
 * count, biggest big fish, rain duration and its maximum, and the next event type.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class EventData
    {
        public int biggestBigFish;
        public float timeUntilNextTappingEvent;
        public float tappingEventProgress;
        public int dailyTappingEventCount;
        public float rainDuration;
        public float rainDurationMax;
        public EventManager.TappingEventType nextEventType;
    }
}
