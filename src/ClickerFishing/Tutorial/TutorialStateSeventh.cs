/*
 * A tutorial step that requires 50 collected fish on the Main view. It works like
 * TutorialStateFirst without the speech bubble: Update shows the remaining count unless HUD popups
 * are open and completes the step at the threshold. OnDisable plays the closing audio and
 * animation only on Main. HandleViewChanged hides the helper text off Main and restores it, with
 * the still finger, on return.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using TMPro;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSeventh : TutorialState
    {
        /// <summary>
        /// Threshold checked against GameManager.GetFishCollected() on every frame.
        /// </summary>
        private int _fishRequired = 50;

        public TutorialStateSeventh()
        {
        }
        
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Tap25x;
            stateName = "Tap25x";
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
                // The remaining count is clamped at 0. With 38 fish collected the text shows 50 −
                // 38 = 12, and with 60 collected it shows 0.
                tutorialManager.fingerSprite
                    .ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max(_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected(), 0f)
                    .ToString());
            }
            else
            {
                tutorialManager.fingerSprite.ShowHelperText(string.Empty);
            }

            // Checked whether or not popups are open, so the step can complete while one is
            // showing.
            if (Globals.Instance.GameManager.GetFishCollected() >= _fishRequired)
            {
                stateCompleted = true;
            }
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if(newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
        }
    }    
}
