/*
 * Tutorial step that waits for the boost shop panel to be closed, pointing the finger at the
 * shop's close button. It completes at once if the boost shop's GameObject is not active in the
 * hierarchy at Start. Otherwise it completes later, when PanelOpenedEvent reports false; OnDisable
 * removes that subscription.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentieth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.CloseRain;
            stateName = "CloseRain";
            tutorialView = CameraMovement.View.Main;
            fingerMovement = FingerSpriteMover.Movement.None;

            base.Start();

            tutorialManager.fingerSprite.Show(UIManager.Instance.hud.boostShop.closeButton);

            // Subscribed before the activity check below, so a close reported after this line is
            // caught even when the shop was open at Start.
            UIManager.Instance.hud.boostShop.PanelOpenedEvent += PanelOpened;

            if (!UIManager.Instance.hud.boostShop.gameObject.activeInHierarchy)
            {
                stateCompleted = true;
            }
        }

        protected override void OnDisable()
        {
            UIManager.Instance.hud.boostShop.PanelOpenedEvent -= PanelOpened;
            base.OnDisable();
        }

        private void PanelOpened(bool opened)
        {
            if(!opened)stateCompleted = true;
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
