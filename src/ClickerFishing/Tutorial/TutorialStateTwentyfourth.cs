/*
 * Tutorial step that tracks three introductions at once: time skip, sparkling (gold) water and
 * deep water. Each has a done flag, which starts true when the tutorial manager already records
 * that introduction. The time-skip part points the finger at the time-skip button once
 * SlotsRequiredToMove is at most 1, or once a slot clear reports exactly 5 water slots; it is done
 * when the time-skip panel opens. Clearing a gold slot or creating deep water opens a one-shot
 * localized popup, and closing it sets the matching manager flag. CheckObjectives recomputes
 * stateCompleted after each of these and at the end of Start.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfourth : TutorialState
    {
        /// <summary>
        /// Done flags per introduction, set from the manager at Start or by the handlers below.
        /// </summary>
        bool timeskipDone;
        bool sparklingWaterDone;
        bool deepWaterDone;

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.TimeSkip;
            stateName = "TimeSkip";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            // Three branches: near the move threshold the finger shows now; otherwise the step
            // waits for SlotCleared; if already introduced, the part is done. The last condition
            // is always true whenever it is reached.
            if (Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 1 && !tutorialManager.TimeSkipIntroduced)
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.timeSkipButton.transform);
                UIManager.Instance.hud.timeSkip.PanelOpenedEvent += PanelOpened;
            }
            else if (!tutorialManager.TimeSkipIntroduced)
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent += SlotCleared;
            }
            else if(tutorialManager.TimeSkipIntroduced)
            {
                timeskipDone = true;
            }

            if(!tutorialManager.SparklingIntroduced)
            {
                Systems.Globals.Instance.GridManager.GoldSlotClearedEvent += GoldSlotCleared;
            }
            else
            {
                sparklingWaterDone = true;
            }

            if(!tutorialManager.DeepIntroduced)
            {
                Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent += DeepWaterCreated;
            }
            else
            {
                deepWaterDone = true;
            }

            CheckObjectives();
        }

        private void DeepWaterCreated()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get("Tutorial_Description_25"), Language.Get("Tutorial_Title_25"));
            // Unsubscribes so a later deep-water creation does not open a second popup.
            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;
            tutorialTextBox.PopupClosedEvent += DeepPopupClosed;
        }

        private void DeepPopupClosed()
        {
            tutorialManager.DeepIntroduced = true;
            deepWaterDone = true;
            tutorialTextBox.PopupClosedEvent -= DeepPopupClosed;
            CheckObjectives();
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
            UIManager.Instance.hud.timeSkip.PanelOpenedEvent -= PanelOpened;
            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;
            Systems.Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;
            // The popup reference is null until one of the popups is created; removing a handler
            // that was never added is a no-op.
            if (tutorialTextBox != null)
            {
                tutorialTextBox.PopupClosedEvent -= SparklingPopupClosed;
                tutorialTextBox.PopupClosedEvent -= DeepPopupClosed;
            }
            base.OnDisable();
        }

        private void GoldSlotCleared()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get("Tutorial_Description_23"), Language.Get("Tutorial_Title_23"));
            // Unsubscribes so a later gold slot cleared does not open a second popup.
            Systems.Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
            tutorialTextBox.PopupClosedEvent += SparklingPopupClosed;
        }

        private void SparklingPopupClosed()
        {
            tutorialManager.SparklingIntroduced = true;
            sparklingWaterDone = true;
            tutorialTextBox.PopupClosedEvent -= SparklingPopupClosed;
            CheckObjectives();
        }

        private void SlotCleared(int waterSlots)
        {
            // Only a report of exactly 5 water slots triggers the prompt; a report of 6 or 4
            // leaves the subscription in place.
            if (waterSlots == 5)
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.timeSkipButton.transform);
                UIManager.Instance.hud.timeSkip.PanelOpenedEvent += PanelOpened;
            }
        }

        private void PanelOpened(bool opened)
        {
            if(opened)
            {
                timeskipDone = true;
                tutorialManager.TimeSkipIntroduced = true;
                UIManager.Instance.hud.timeSkip.PanelOpenedEvent -= PanelOpened;
                tutorialManager.fingerSprite.Hide();
                CheckObjectives();
            }
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Re-shows the finger on any view change until the time skip is done, whichever view
            // is now active.
            if (!timeskipDone)
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.timeSkipButton.transform);
            }
        }

        private void CheckObjectives()
        {
            // Assigns rather than only setting true, so the result follows both flags;
            // sparklingWaterDone true with timeskipDone false gives false.
            stateCompleted = sparklingWaterDone && timeskipDone;
        }
    }
}
