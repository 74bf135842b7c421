/*
 * The opening tutorial step: the player must collect 10 fish while on the Main view. Start shows a
 * still finger, turns on the helper text and spawns a speech bubble at the player. Update shows
 * the remaining count or hides the bubble while HUD popups are open, and it completes the step
 * once the fish total reaches the requirement. HandleViewChanged restores the finger on Main and
 * points at a way back from Contraptions or Upgrades.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using TMPro;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFirst : TutorialState
    {
        /// <summary>
        /// Fish total that completes the step. It is compared against
        /// GameManager.GetFishCollected() on every frame.
        /// </summary>
        private int _fishRequired = 10;

        public TutorialStateFirst()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Tap10x;
            stateName = "Tap10x";
            tutorialView = CameraMovement.View.Main;
            fingerStartPos = Vector3.zero;
            fingerMovement = FingerSpriteMover.Movement.None;            

            base.Start();

            tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
            tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);

            messageLocalizationKey = "Tutorial_Description_01";
            // The speech bubble is created at the player's world position and parented under the
            // UI root, so it is a UI object rather than a scene object.
            tutorialTextBox = Object.Instantiate(tutorialManager.speechBubble, Globals.Instance.Player.transform.position, 
                Quaternion.identity, UIManager.Instance.transform).GetComponent<TutorialPopup>();

            tutorialTextBox.Open(Language.Get(messageLocalizationKey), string.Empty);

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void OnDisable()
        {
            // The closing audio and big-fish animation play only if the step ends while the player
            // is on Main.
            if(Globals.Instance.CameraMovement.currentView == CameraMovement.View.Main)
            {
                Globals.Instance.AudioManager.PlayAudio(tutorialManager.aSource, false);
                Globals.Instance.Player.PlayBigFishEndAnimation(true);
            }
            
            base.OnDisable();
        }

        protected override void Update()
        {
            base.Update();

            // While any HUD popup is open, the bubble is hidden and the helper text is cleared.
            // The bubble is toggled only on a real change of activeInHierarchy.
            if(!UIManager.Instance.hud.ArePopupsOpen())
            {
                if(tutorialTextBox != null && !tutorialTextBox.gameObject.activeInHierarchy)
                    tutorialTextBox.gameObject.SetActive(true);

                // The text is a TextMeshPro sprite tag followed by the remaining count, clamped at
                // 0. With 7 fish collected it shows 10 − 7 = 3. With 12 collected it shows 0, not
                // −2.
                tutorialManager.fingerSprite
                    .ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max(_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected(), 0f)
                    .ToString());
            }
            else
            {
                if (tutorialTextBox != null && tutorialTextBox.gameObject.activeInHierarchy)
                    tutorialTextBox.gameObject.SetActive(false);

                tutorialManager.fingerSprite.ShowHelperText(string.Empty);
            }

            // Runs whether or not popups are open, so the step can complete behind a popup.
            if (Globals.Instance.GameManager.GetFishCollected() >= _fishRequired)
            {
                stateCompleted = true;
            }
        }
        
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView == tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
            else
            {
                // Views other than Contraptions and Upgrades only hide the helper text and leave
                // the finger unchanged.
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);

                if (newView == CameraMovement.View.Contraptions)
                {
                    tutorialManager.fingerSprite.Show(tutorialManager.lakeButton.position, tutorialManager.lakeButton.position, FingerSpriteMover.Movement.None, true);
                }
                else if(newView == CameraMovement.View.Upgrades)
                {
                    tutorialManager.fingerSprite.Show(tutorialManager.perkButton.position, tutorialManager.perkButton.position, FingerSpriteMover.Movement.None, true);
                }
            }                        
        }
    }
}
