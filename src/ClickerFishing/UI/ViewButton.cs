/*
 * A HUD button that moves the camera to its target view, or back to the main view when that view
 * is already showing, and closes HUD popups in both cases. SetPressed swaps between a pressed look
 * and the regular sprite and colour captured from the image in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ViewButton : MonoBehaviour, IButton
    {
        public Image image;
        public Sprite pressedSprite;
        public Color pressedColor;

        public CameraMovement.View targetView;

        private Sprite _regularSprite;
        private Color _regularColor;

        private void Awake()
        {
            // The regular look is captured only if an image is assigned, while SetPressed uses
            // image either way.
            if (image != null)
            {
                _regularSprite = image.sprite;
                _regularColor = image.color;
            }
        }

        public void SetPressed(bool pressed)
        {
            if (pressed)
            {
                image.sprite = pressedSprite;
                image.color = pressedColor;
            }
            else
            {
                image.sprite = _regularSprite;
                image.color = _regularColor;
            }
        }

        public void SetInteractable(bool interactable)
        {
            // Looks up the Button on this same object at each call.
            GetComponent<Button>().interactable = interactable;
        }

        public void Alert()
        {
        }

        public void OnButtonPressed()
        {
            // Pressing the button for the current view toggles back to Main. Pressing it while in
            // Main with Main as the target also switches to Main.
            if (UIManager.Instance.camMovement.currentView != targetView)
            {
                UIManager.Instance.camMovement.SwitchView(targetView);
                UIManager.Instance.hud.ClosePopups();
            }
            else
            {
                UIManager.Instance.camMovement.SwitchView(CameraMovement.View.Main);
                UIManager.Instance.hud.ClosePopups();
            }
        }

        public void StopAlert()
        {
        }
    }
}
