/*
 * Tutorial step that introduces deep water. If the manager already records DeepIntroduced it
 * completes at once; otherwise it waits for DeepWaterCreatedEvent, which opens a localized popup.
 * Closing the popup sets DeepIntroduced and stateCompleted. OnDisable detaches both handlers and
 * checks tutorialTextBox for null, since the popup exists only after deep water has appeared.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfifth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.DeepWater;
            stateName = "DeepWater";
            tutorialView = CameraMovement.View.Contraptions;

            base.Start();

            // Set after base.Start() and read only when DeepWaterCreated opens the popup.
            messageLocalizationKey = "Tutorial_Description_25";
            titleLocalizationKey = "Tutorial_Title_25";

            if(tutorialManager.DeepIntroduced)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent += DeepWaterCreated;
            }
        }

        private void DeepWaterCreated()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
            tutorialTextBox.PopupClosedEvent += StateCompleted;
        }

        private void StateCompleted()
        {
            tutorialManager.DeepIntroduced = true;
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            if(tutorialTextBox != null)
            {
                tutorialTextBox.PopupClosedEvent -= StateCompleted;
            }
            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;
            base.OnDisable();
        }
    }
}
