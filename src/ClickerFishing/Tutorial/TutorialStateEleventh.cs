/*
 * Tutorial step on the main view that completes when the collected fish count reaches 25. While no
 * popup is open, it shows the remaining count next to a fish icon. Leaving the main view hides
 * that text and points the finger back. If the step is disabled while the camera is on the main
 * view, it plays audio and the big-fish end animation.
 */
using UnityEngine;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateEleventh : TutorialState
    {
        /// <summary>
        /// Threshold used both for completion and for the countdown text.
        /// </summary>
        private int _fishRequired = 25;             

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Tap12x;
            stateName = "Tap12x";
            tutorialView = CameraMovement.View.Main;
            fingerStartPos = Vector3.zero;
            fingerMovement = FingerSpriteMover.Movement.None;
            base.Start();
            tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));
            Global.Instance.CurrentGameData.playNewTutorial = true;
        }        

        protected override void OnDisable()
        {
            if (Globals.Instance.CameraMovement.currentView == CameraMovement.View.Main)
            {
                Globals.Instance.AudioManager.PlayAudio(tutorialManager.aSource, false);                
                Globals.Instance.Player.PlayBigFishEndAnimation(true);                
            }
            base.OnDisable();
        }

        protected override void Update()
        {
            base.Update();

            if (!UIManager.Instance.hud.ArePopupsOpen())
            {
                // Counts down from the threshold and stops at zero: with 10 fish collected it
                // shows 15, and with 30 it shows 0.
                tutorialManager.fingerSprite.ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max((_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected()), 0));
            }
            else
            {
                tutorialManager.fingerSprite.ShowHelperText(string.Empty);
            }

            // Checked every frame, so the step completes on the first frame the count reaches 25,
            // even while a popup hides the text.
            if (Globals.Instance.GameManager.GetFishCollected() >= _fishRequired)
            {
                stateCompleted = true;
            }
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
                tutorialManager.fingerSprite.helperText.gameObject.SetActive(true);
                // Back on the main view, the helper text is turned on again and the finger is
                // shown with this step's start, target and movement settings.
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
        }
    }
}
