/*
 * A tutorial step tied to the rainbow event. It awards 10 gold fish and completes when
 * RainbowEventEndedEvent fires. If the event is not active at start, the tutorial goes back one
 * state, but Start still goes on to show the finger and subscribe. It also shifts the HUD fish
 * counter's parent to x = 120, where TutorialStateFifth placed it at x = 0.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSeventeenth : TutorialState
    {
        public TutorialStateSeventeenth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.RainbowEvent;
            stateName = "RainbowEvent";
            tutorialView = CameraMovement.View.Main;
            fingerStartPos = Vector3.zero;
            fingerMovement = FingerSpriteMover.Movement.None;
            
            base.Start();

            if(!Globals.Instance.EventManager.rainbowEvent.IsActivated())
            {
                // state - 1 is the TutorialStateType value just below RainbowEvent.
                tutorialManager.ChangeTutorial(state - 1);
            }

            tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            Globals.Instance.EventManager.rainbowEvent.RainbowEventEndedEvent += EventEnded;

            UIManager.Instance.hud.fishText.transform.parent.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(120f, UIManager.Instance.hud.fishText.transform.parent.GetComponent<RectTransform>().anchoredPosition.y);
        }

        protected override void OnDisable()
        {            
            Globals.Instance.EventManager.rainbowEvent.RainbowEventEndedEvent -= EventEnded;
            base.OnDisable();
        }

        /// <summary>
        /// The reward is added directly to GameManager.GoldFish before the step is marked complete.
        /// </summary>
        private void EventEnded()
        {
            Globals.Instance.GameManager.GoldFish += 10;
            stateCompleted = true;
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
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
        }
    }
}
