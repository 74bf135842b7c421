/*
 * Keeps a GameObject hidden until the tutorial reaches a given step. At Start it deactivates
 * itself if the running tutorial is still before enablingState, then waits for the step just
 * before that one to complete.
 */
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialObjectEnabler : MonoBehaviour
    {
        public TutorialManager.TutorialStateType enablingState;

        #region Built in Methods

        private void Start()
        {
            if (Globals.Instance.GameManager.TutorialManager.currentStateType < enablingState
                    && Global.Instance.CurrentGameData.tutorialState != TutorialManager.TutorialStateType.Finished)
            {
                Globals.Instance.GameManager.TutorialManager.StateCompletedEvent += EnableButton;

                gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Example: with enablingState MoveToPerk1, the object reappears once Tap25x completes, and
        /// the handler then unsubscribes so it runs only once.
        /// </summary>
        private void EnableButton(TutorialManager.TutorialStateType type)
        {
            if (type == enablingState - 1)
            {
                gameObject.SetActive(true);
                Globals.Instance.GameManager.TutorialManager.StateCompletedEvent -= EnableButton;
            }
        }
    }
}
