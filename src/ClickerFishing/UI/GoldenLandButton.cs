/*
 * Button that takes the player to the contraptions view and presses every golden-land grid slot
 * that is ready. While a timer runs, a countdown is shown in place of its notification badge.
 * Enable and Disable switch the whole button on and off together with that timer.
 */
using ClickerFishing.Systems;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class GoldenLandButton : MonoBehaviour, IButton
    {
        public Transform notification;
        public GraphicTimer timer;

        #region Button Methods
        public void Alert()
        {
        }

        /// <summary>
        /// Timer and notification are mutually exclusive: starting the timer hides the badge, and
        /// HideTimer brings it back.
        /// </summary>
        public void StartTimer(float time)
        {
            timer.timerTransform.gameObject.SetActive(true);
            notification.gameObject.SetActive(false);
            timer.Initialize(time, false);
        }

        public void HideTimer()
        {
            notification.gameObject.SetActive(true);
            timer.timerTransform.gameObject.SetActive(false);
        }

        public void Enable(float time)
        {
            gameObject.SetActive(true);
            StartTimer(time);
        }

        public void Disable()
        {
            HideTimer();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Visits every slot of the grid, columns then rows, and presses each GoldenLand slot
        /// flagged SetToClear or ReadyToBreak. Slots of any other type are never pressed.
        /// </summary>
        public void OnButtonPressed()
        {
            UIManager.Instance.camMovement.SwitchView(CameraMovement.View.Contraptions);
            GridSlot slot;
            GridSlot[,] grid = Globals.Instance.GridManager.slots;
            int gridX = grid.GetLength(0);
            int gridY = grid.GetLength(1);
            for (int x = 0; x < gridX; ++x)
            {
                for (int y = 0; y < gridY; ++y)
                {
                    slot = grid[x, y];
                    if ((slot.type == GridManager.SlotType.GoldenLand && slot.SetToClear) ||
                        (slot.type == GridManager.SlotType.GoldenLand && slot.ReadyToBreak))
                    {
                        slot.GridSlotPressed();
                    }
                }
            }
        }

        #endregion

        public void StopAlert()
        {
        }
    }
}
