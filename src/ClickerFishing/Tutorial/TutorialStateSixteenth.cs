/*
 * Tutorial step that waits for a Rainbow tap event to start, and points the finger sprite at the
 * main panel's tap-event button. If no tapping event is ready, Start skips the clock forward by
 * the time left until the next one. Start subscribes TapEventStarted to TapEventStartedEvent and
 * OnDisable removes it; only the Rainbow type sets stateCompleted. When playNewTutorial is false,
 * the step marks the sparkling and deep introductions as done and jumps straight to the Finished
 * state.
 */
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSixteenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ActivateTapEvent;
            stateName = "ActivateTapEvent";
            tutorialView = CameraMovement.View.Main;
            fingerMovement = FingerSpriteMover.Movement.None;

            // Subscribed before the time skip below, so a tap event raised during SkipTime already
            // reaches TapEventStarted.
            Systems.Globals.Instance.EventManager.TapEventStartedEvent += TapEventStarted;

            base.Start();

            if(!Systems.Globals.Instance.EventManager.TappingEventReady)
            {
                // The int cast drops any fractional part of the remaining time, so 12.7 becomes
                // 12.
                Systems.Globals.Instance.EventManager.SkipTime((int)Systems.Globals.Instance.EventManager.currentTimeUntilNextTappingEvent);
            }

            tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.tapEventButton.transform);

            if (!Systems.Global.Instance.CurrentGameData.playNewTutorial)
            {
                tutorialManager.SparklingIntroduced = true;
                tutorialManager.DeepIntroduced = true;
                tutorialManager.ChangeTutorial(TutorialManager.TutorialStateType.Finished);
            }
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.EventManager.TapEventStartedEvent -= TapEventStarted;
            base.OnDisable();
        }

        private void TapEventStarted(EventManager.TappingEventType type)
        {
            if(type == EventManager.TappingEventType.Rainbow) stateCompleted = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.tapEventButton.transform);
            }
        }
    }
}
