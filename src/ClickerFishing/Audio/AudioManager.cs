/*
 * Finds audio clips by name in four inspector-filled lists and plays them on AudioSource
 * components, some passed in by callers and some held by UIManager.Instance.camMovement. A sound
 * flag gates PlayAudio and zeroes the rain and ambiance sources, and a music flag zeroes the music
 * source; toggling either writes it to Global.Instance.CurrentGameData.settingsData. Init must run
 * once that data and the camMovement sources exist, because it replays the saved mute states
 * through the toggles.
 */
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Audio
{
    public class AudioManager : MonoBehaviour
    {
        //instance of audio clip arrays
        public List<AudioClip> UIAudio;
        public List<AudioClip> soundEffects;
        public List<AudioClip> music;
        public List<AudioClip> ambiance;

        private bool _musicMuted;
        private bool _soundMuted;

        //used for more realistic footstep sounds
        [SerializeField] private float minPitch = 0.85f;
        [SerializeField] private float maxPitch = 1.15f;

        //transition audio
        public string transition_mainToContraption = "Woosh_TransitionToHeavenFromMain";
        public string transition_mainToUpgrade = "Splash_TransitionToUnderwaterFromMain";
        public string transition_contraptionToMain = "Descending_TransitionToMainFromHeaven";
        public string transition_upgradeToMain = "Surfacing_TransitionToMainFromUnderwater";

        //ambient audio
        public string ambiance_main = "LakeAmbiance";
        public string ambiance_upgrades = "LakeAmbianceUnderwater";
        public string ambiance_contraptions = "LakeAmbianceHeaven";

        //music (ambient)
        public string music_main = "FishingBackgroundMain";
        public string music_upgrades = "FishingBackgroundUnderwater";
        public string music_contraptions = "FishingBackgroundHeaven";


        public delegate void MusicMuteToggled(bool muted);

        /// <summary>
        /// ToggleMusic raises this after the flag is saved and before the volume changes; assigning
        /// MusicMuted directly does not raise it.
        /// </summary>
        public event MusicMuteToggled MusicMuteToggledEvent;

        /// <summary>
        /// The setter only changes the field; unlike ToggleMusic, it neither saves the setting nor
        /// changes any volume.
        /// </summary>
        public bool MusicMuted
        {
            get => _musicMuted;
            set => _musicMuted = value;
        }

        public bool SoundMuted
        {
            get => _soundMuted;
            set => _soundMuted = value;
        }

        public void Init()
        {
            LoadData();
        }

        //handles the audio sources for playing back audio clips outside of the AudioListener audio file location 
        public void PlayAudio(AudioSource source, bool randomPitch = false)
        {
            if (!_soundMuted)
            {
                // The random pitch is never reset, so later plays on this source that pass
                // randomPitch as false keep it.
                if (randomPitch)
                    source.pitch = Random.Range(minPitch, maxPitch);

                source.Play();
            }
        }

        public void PlayAudio(AudioSource source, string clipName, AudioType type = AudioType.Null)
        {
            if (!_soundMuted)
            {
                source.clip = GetAudioClip(clipName, type);
                source.Play();
            }
        }

        /// <summary>
        /// Neither mute flag is checked here; muted music is silent only because ToggleMusic set
        /// UIManager's music source volume to zero.
        /// </summary>
        public void PlayMusic(AudioSource source, string clipName, AudioType type = AudioType.Null, bool preservePlaybackTime = false)
        {
            // The time is read before the clip is swapped so it can be reapplied; for example, a
            // switch made 12.5 seconds into the main track with preservePlaybackTime starts the
            // new track at 12.5 seconds.
            var playbackTime = source.time;

            source.clip = GetAudioClip(clipName, type);

            if (preservePlaybackTime)
            {
                source.time = playbackTime;
            }

            source.Play();
        }

        //track down the audio file by type
        public AudioClip GetAudioClip(string clipName, AudioType type = AudioType.Null)
        {
            // If no searched clip has exactly this name, this stays null and null is returned.
            AudioClip clip = null;

            // With no type, all four lists are searched in turn and each match overwrites the
            // previous one, so a name found in both ambiance and UIAudio resolves to the UIAudio
            // clip.
            if (type == AudioType.Null)
            {
                //if its not found in the array, then its not being used...
                foreach (var clip_ in ambiance)
                    if (clip_.name == clipName) clip = clip_;
                //if its not found in the array, then its not being used...
                foreach (var clip_ in music)
                    if (clip_.name == clipName) clip = clip_;
                foreach (var clip_ in soundEffects)
                    if (clip_.name == clipName) clip = clip_;
                foreach (var clip_ in UIAudio)
                    if (clip_.name == clipName) clip = clip_;
            }
            else
            {
                switch (type)
                {
                    case AudioType.UI:
                        foreach (var clip_ in UIAudio)
                            if (clip_.name == clipName)
                                clip = clip_;
                        break;
                    case AudioType.Effects:
                        foreach (var clip_ in soundEffects)
                            if (clip_.name == clipName)
                                clip = clip_;
                        break;
                    case AudioType.Music:
                        foreach (var clip_ in music)
                            if (clip_.name == clipName)
                                clip = clip_;
                        break;
                    case AudioType.Ambiance:
                        foreach (var clip_ in ambiance)
                            if (clip_.name == clipName)
                                clip = clip_;
                        break;
                    default:
                        break;
                }
            }
            return clip;
        }

        //coroutine to gracefully shutoff ambient systems
        public IEnumerator PauseMusicAndAmbiance(float pauseDuration)
        {
            // The sources come from UIManager rather than parameters, and the method must be
            // started with StartCoroutine to run.
            var ambianceSource = UIManager.Instance.camMovement.ambianceSource;
            var musicSource = UIManager.Instance.camMovement.musicSource;

            // The starting volumes become the fade-in targets, so a source that starts at volume 0
            // stays at 0 after the pause.
            var ambianceVolume = ambianceSource.volume;
            var musicVolume = musicSource.volume;

            // Each frame lowers both volumes by 0.01, and AudioSource holds volume at no less than
            // 0, so the loop ends; starting from 0.5, it takes 50 frames.
            while (ambianceSource.volume > 0 || musicSource.volume > 0)
            {
                ambianceSource.volume -= .01f;
                musicSource.volume -= .01f;
                yield return null;
            }

            ambianceSource.Pause();
            musicSource.Pause();


            yield return new WaitForSeconds(pauseDuration);


            ambianceSource.Play();
            musicSource.Play();


            // The fade-in adds 0.01 per frame and clamps each source to its saved volume so
            // neither overshoots.
            while (ambianceSource.volume < ambianceVolume || musicSource.volume < musicVolume)
            {
                ambianceSource.volume += .01f;
                ambianceSource.volume = Mathf.Clamp(ambianceSource.volume, 0, ambianceVolume);
                musicSource.volume += .01f;
                musicSource.volume = Mathf.Clamp(musicSource.volume, 0, musicVolume);
                yield return null;
            }
        }

        public void ToggleMusic()
        {
            _musicMuted = !_musicMuted;

            // Saving the flag here lets LoadData restore it the next time Init runs.
            Global.Instance.CurrentGameData.settingsData.musicMuted = _musicMuted;

            if (MusicMuteToggledEvent != null)
                MusicMuteToggledEvent(_musicMuted);

            if (_musicMuted)
            {
                UIManager.Instance.camMovement.musicSource.volume = 0;
            }
            else
            {
                // Unmuting always sets 0.5, not the earlier volume.
                UIManager.Instance.camMovement.musicSource.volume = 0.5f;
            }
        }

        public void ToggleSound()
        {
            _soundMuted = !_soundMuted;

            Global.Instance.CurrentGameData.settingsData.soundMuted = _soundMuted;


            // Ambiance follows the sound setting, not the music setting.
            if (_soundMuted)
            {
                UIManager.Instance.camMovement.rainSource.volume = 0;
                UIManager.Instance.camMovement.ambianceSource.volume = 0;
                UIManager.Instance.camMovement.rainSpecialSource.volume = 0;
            }
            else
            {
                UIManager.Instance.camMovement.rainSource.volume = 0.5f;
                UIManager.Instance.camMovement.ambianceSource.volume = 0.5f;
                UIManager.Instance.camMovement.rainSpecialSource.volume = 0.5f;
            }
        }

        public enum AudioType
        {
            Null,
            UI,
            Effects,
            Music,
            Ambiance
        }

        /// <summary>
        /// Both flags start false, so a toggle runs only when the saved value is true, which turns
        /// the flag on and zeroes its volumes; calling Init a second time would flip them back off.
        /// </summary>
        private void LoadData()
        {
            if (Global.Instance.CurrentGameData.settingsData.musicMuted)
                ToggleMusic();

            if (Global.Instance.CurrentGameData.settingsData.soundMuted)
                ToggleSound();
        }
    }
}
