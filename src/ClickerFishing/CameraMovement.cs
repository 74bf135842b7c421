/*
 * Moves the camera between three fixed positions, one per View, and swaps the matching UI panel,
 * ambient sound and music. SwitchView starts the MoveCamera coroutine unless a move is already
 * running or the shop is open. MoveCamera locks both view buttons, raises ViewChangingEvent,
 * updates currentView and closes the old panel, then glides the camera to the target. Only after
 * the camera arrives does it open the new panel, unlock the buttons and raise ViewChangedEvent.
 * The isMoving flag keeps a second move from starting mid-transition, and UpdateAudioClips reads
 * currentView to pick the rain sounds for the new view.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using UnityEngine;

namespace ClickerFishing
{
    public class CameraMovement : MonoBehaviour
    {
        /// <summary>
        /// Raised by MoveCamera once the camera has arrived and the new panel is open.
        /// </summary>
        public delegate void ViewChanged(View newView);
        /// <summary>
        /// Raised at the very start of MoveCamera with the requested view, before currentView
        /// changes.
        /// </summary>
        public delegate void ViewChanging(View newView);

        /// <summary>
        /// Null is the enum's zero value and has no case in MoveCamera's switches, so requesting it
        /// leaves currentView unchanged.
        /// </summary>
        public enum View
        {
            Null,
            Main,
            Upgrades,
            Contraptions
        }

        public Vector3 mainViewPosition;
        public Vector3 upgradeViewPosition;
        public Vector3 contraptionViewPosition;
        /// <summary>
        /// Used with _distance to build the Lerp fraction: a distance of 10 at speed 5 reaches a
        /// fraction of 1 after 2 s.
        /// </summary>
        public float transitionSpeed = 5f;
        public bool mainViewActive = true;
        /// <summary>
        /// True from the start of MoveCamera until the camera arrives; SwitchView ignores requests
        /// while it is set.
        /// </summary>
        public bool isMoving;
        /// <summary>
        /// MoveCamera updates this before the camera moves, so during a transition it already names
        /// the destination.
        /// </summary>
        public View currentView;
        public AudioSource transitionAudioSource;
        public AudioSource musicSource;
        public AudioSource ambianceSource;
        public AudioSource rainSource;
        public AudioSource rainSpecialSource;
        public TransitionEffects transitionEffects;

        public UI.ViewButton lakeButton;
        public UI.ViewButton perkButton; // AKA upgrade button

        // Switching views/panels
        private  float _eventTime;
        /// <summary>
        /// Length of the current leg; the covered distance is divided by it to give the Lerp
        /// fraction.
        /// </summary>
        private float _distance;

        public event ViewChanged ViewChangedEvent;
        public event ViewChanging ViewChangingEvent;

        void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep; // Screen will stay awake
            // Replaces any inspector assignment with the first TransitionEffects found on this
            // object or its children.
            transitionEffects = GetComponentInChildren<TransitionEffects>();
        }

        public void SwitchView(View view)
        {
            // Requests that arrive during a move or while the shop is open are dropped, not
            // queued.
            if (isMoving || Shop.Shop.isShopOpen) { return; }
            StartCoroutine(MoveCamera(view));
        }

        /// <summary>
        /// Each branch sets currentView before calling UpdateAudioClips so the rain sound matches
        /// the destination, and it closes the panel of the view being left; the new panel opens
        /// only after arrival.
        /// </summary>
        public IEnumerator MoveCamera(View view)
        {
            // Generate the position
            Vector3 moveToPosition = Vector3.zero;
            // Start time of the glide; the Lerp fraction in the loop below is measured from here.
            _eventTime = Time.time;
            isMoving = true;
            // Both buttons stay locked until the camera arrives.
            lakeButton.SetInteractable(false);
            perkButton.SetInteractable(false);

            ViewChangingEvent?.Invoke(view);

            switch (view)
            {
                case View.Main:
                    lakeButton.SetPressed(false);
                    perkButton.SetPressed(false);

                    // A move to Main from Main only sets the target. The other branches also close
                    // the old panel and play a transition sound and effect, unless an ascension or
                    // a UI transition is running.
                    if (currentView == View.Upgrades)
                    {
                        currentView = View.Main;
                        UpdateAudioClips();

                        if (Globals.Instance.Ascension.IsAscending == false && UIManager.Instance.PerformingTransition == false)
                        {
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_upgradeToMain, AudioManager.AudioType.Effects);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.BubblesDown);
                        }

                        _distance = Vector3.Distance(upgradeViewPosition, mainViewPosition);
                        moveToPosition = mainViewPosition;
                        UIManager.Instance.upgradePanel.Close();
                    }
                    else if (currentView == View.Contraptions)
                    {
                        currentView = View.Main;
                        UpdateAudioClips();

                        if (Globals.Instance.Ascension.IsAscending == false &&UIManager.Instance.PerformingTransition == false)
                        {
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_contraptionToMain, AudioManager.AudioType.Effects);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.CloudsUp);
                        }

                        _distance = Vector3.Distance(contraptionViewPosition, mainViewPosition);
                        moveToPosition = mainViewPosition;
                        UIManager.Instance.contraptionPanel.Close();
                    }
                    else if (currentView == View.Main)
                    {
                        _distance = Vector3.Distance(mainViewPosition, mainViewPosition);
                        moveToPosition = mainViewPosition;
                    }

                    // Ambiance and music for the destination are replayed even when the view does
                    // not change.
                    Globals.Instance.AudioManager.PlayAudio(ambianceSource, Globals.Instance.AudioManager.ambiance_main, AudioManager.AudioType.Null);
                    Globals.Instance.AudioManager.PlayMusic(musicSource, Globals.Instance.AudioManager.music_main, AudioManager.AudioType.Music, true);
                    break;

                case View.Upgrades:
                    lakeButton.SetPressed(false);
                    perkButton.SetPressed(true);

                    if (currentView == View.Main)
                    {
                        currentView = View.Upgrades;
                        UpdateAudioClips();

                        if (Globals.Instance.Ascension.IsAscending == false && UIManager.Instance.PerformingTransition == false)
                        {
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_mainToUpgrade, AudioManager.AudioType.Effects);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.BubblesUp);
                        }

                        _distance = Vector3.Distance(mainViewPosition, upgradeViewPosition);
                        moveToPosition = upgradeViewPosition;
                        UIManager.Instance.mainPanel.Close();
                    }
                    else if (currentView == View.Contraptions)
                    {
                        currentView = View.Upgrades;
                        UpdateAudioClips();
                        _distance = Vector3.Distance(contraptionViewPosition, upgradeViewPosition);

                        if (Globals.Instance.Ascension.IsAscending == false && UIManager.Instance.PerformingTransition == false)
                        {
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.CloudsDown);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.BubblesUp);
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_mainToUpgrade, AudioManager.AudioType.Effects);
                        }

                        moveToPosition = upgradeViewPosition;
                        UIManager.Instance.contraptionPanel.Close();
                    }
                    else if (currentView == View.Upgrades)
                    {
                        // Upgrades to Upgrades keeps the target and sets a zero distance.
                        _distance = Vector3.Distance(upgradeViewPosition, upgradeViewPosition);
                        moveToPosition = upgradeViewPosition;
                    }

                    Globals.Instance.AudioManager.PlayAudio(ambianceSource, Globals.Instance.AudioManager.ambiance_upgrades, AudioManager.AudioType.Null);
                    Globals.Instance.AudioManager.PlayMusic(musicSource, Globals.Instance.AudioManager.music_upgrades, AudioManager.AudioType.Music, true);
                    break;

                case View.Contraptions:
                    lakeButton.SetPressed(true);
                    perkButton.SetPressed(false);

                    if (currentView == View.Main)
                    {
                        currentView = View.Contraptions;
                        UpdateAudioClips();

                        if (Globals.Instance.Ascension.IsAscending == false && UIManager.Instance.PerformingTransition == false)
                        {
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_mainToContraption, AudioManager.AudioType.Effects);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.CloudsDown);
                        }

                        _distance = Vector3.Distance(mainViewPosition, contraptionViewPosition);
                        moveToPosition = contraptionViewPosition;
                        UIManager.Instance.mainPanel.Close();
                    }
                    else if (currentView == View.Upgrades)
                    {
                        currentView = View.Contraptions;
                        UpdateAudioClips();

                        if (Globals.Instance.Ascension.IsAscending == false && UIManager.Instance.PerformingTransition == false)
                        {
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.CloudsUp);
                            transitionEffects.PlayEffect(TransitionEffects.EffectType.BubblesDown);
                            Globals.Instance.AudioManager.PlayAudio(transitionAudioSource, Globals.Instance.AudioManager.transition_mainToContraption, AudioManager.AudioType.Effects);
                        }

                        _distance = Vector3.Distance(upgradeViewPosition, contraptionViewPosition);
                        moveToPosition = contraptionViewPosition;
                        UIManager.Instance.upgradePanel.Close();
                    }
                    else if (currentView == View.Contraptions)
                    {
                        // Contraptions to Contraptions keeps the target and sets a zero distance.
                        _distance = Vector3.Distance(contraptionViewPosition, contraptionViewPosition);
                        moveToPosition = contraptionViewPosition;
                    }

                    Globals.Instance.AudioManager.PlayAudio(ambianceSource, Globals.Instance.AudioManager.ambiance_contraptions, AudioManager.AudioType.Null);
                    Globals.Instance.AudioManager.PlayMusic(musicSource, Globals.Instance.AudioManager.music_contraptions, AudioManager.AudioType.Music, true);
                    break;
            }

            // Each frame lerps from the current position, so the camera eases out and lands
            // exactly on the target once the fraction reaches 1. Example: with a distance of 10
            // and a speed of 5, the fraction is 0.5 after 1 s and 1 after 2 s. Unity's Vector3 !=
            // compares approximately, so the loop can end slightly short of the target.
            while (transform.position != moveToPosition)
            {
                float distCovered = (Time.time - _eventTime) * transitionSpeed;
                float fracDistance = distCovered / _distance;
                transform.position = Vector3.Lerp(transform.position, moveToPosition, fracDistance);
                yield return null;
            }

            // Camera has finished moving
            switch (currentView)
            {
                case View.Main:
                    UIManager.Instance.mainPanel.Open();
                    break;

                case View.Upgrades:
                    UIManager.Instance.upgradePanel.Open();
                    break;

                case View.Contraptions:
                    UIManager.Instance.contraptionPanel.Open();
                    break;
            }

            // Snaps to the exact target, since the loop's approximate comparison can stop just
            // short of it.
            transform.position = moveToPosition;
            // Cleared only after the panel opens, so SwitchView keeps rejecting requests until
            // then.
            isMoving = false;
            lakeButton.SetInteractable(true);
            perkButton.SetInteractable(true);

            // Listeners see the final view only after the camera is in place and the buttons are
            // enabled again.
            ViewChangedEvent?.Invoke(currentView);
        }

        /// <summary>
        /// Changes rain sources only while the rain event is active; otherwise nothing here plays
        /// or stops. Main plays both rain layers, while Upgrades switches to underwater rain and
        /// Contraptions to plain rain, and both of those stop the raindrop layer.
        /// </summary>
        private void UpdateAudioClips()
        {
            if (currentView == View.Main)
            {
                if (Globals.Instance.EventManager.rainEvent.IsActivated())
                {
                    Globals.Instance.AudioManager.PlayAudio(rainSource, "Raining", AudioManager.AudioType.Ambiance);
                    Globals.Instance.AudioManager.PlayAudio(rainSpecialSource, "RaindropsOnWaterSurface", AudioManager.AudioType.Ambiance);
                }
            }
            else if (currentView == View.Upgrades)
            {
                if (Globals.Instance.EventManager.rainEvent.IsActivated())
                {
                    Globals.Instance.AudioManager.PlayAudio(rainSource, "RainingUnderwater", AudioManager.AudioType.Ambiance);
                    rainSpecialSource.Stop();
                }
            }
            else if (currentView == View.Contraptions)
            {
                if (Globals.Instance.EventManager.rainEvent.IsActivated())
                {
                    Globals.Instance.AudioManager.PlayAudio(rainSource, "Raining", AudioManager.AudioType.Ambiance);
                    rainSpecialSource.Stop();
                }
            }
        }
    }
}
