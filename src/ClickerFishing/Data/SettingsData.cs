/*
 * Serializable audio settings with separate mute flags for sound and music.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class SettingsData
    {
        public bool soundMuted;
        public bool musicMuted;
    }
}
