/*
 * Tutorial step that completes when SlotsRequiredToMove is at most 1 at Start, or when a slot
 * clear reports exactly 5 water slots. Separately, if sparkling water has not yet been introduced,
 * the first gold slot cleared opens the localized sparkling popup. It marks SparklingIntroduced at
 * that moment rather than when the popup closes. OnDisable detaches both grid handlers.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentythird : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowTimeSkipButton;
            stateName = "ShowTimeSkipButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            // Set after base.Start() and used only when GoldSlotCleared opens the popup.
            messageLocalizationKey = "Tutorial_Description_23";
            titleLocalizationKey = "Tutorial_Title_23";

            if (Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 1)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent += SlotCleared;
            }

            if (!tutorialManager.SparklingIntroduced)
            {
                Systems.Globals.Instance.GridManager.GoldSlotClearedEvent += GoldSlotCleared;
            }
        }

        private void GoldSlotCleared()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
            tutorialManager.SparklingIntroduced = true;
            // Unsubscribes so only the first gold slot cleared during this step shows the popup.
            Systems.Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
            Systems.Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;
            base.OnDisable();
        }

        private void SlotCleared(int waterSlots)
        {
            // A report of 6 keeps the subscription; a report of 5 unsubscribes and completes the
            // step.
            if (waterSlots == 5)
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;
                stateCompleted = true;
            }
        }
    }
}
