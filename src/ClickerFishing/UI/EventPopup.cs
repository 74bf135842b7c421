/*
 * Popup for an in-game event. It shows and hides its own object, and when the player accepts, it
 * returns the camera to the main view before closing.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
    public class EventPopup : MonoBehaviour, IPopup
    {
        private CameraMovement _camMovement;

        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        public void Open()
        {
            this.gameObject.SetActive(true);
        }

        public void AcceptEvent()
        {
            this._camMovement.SwitchView(CameraMovement.View.Main);
            this.Close();
        }

        private void Start()
        {
            this._camMovement = FindObjectOfType<CameraMovement>();
        }
    }
}
