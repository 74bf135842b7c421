/*
 * Base button that opens the IPanel found on popupTransform. Awake is virtual and must be chained
 * by subclasses, because OnButtonPressed depends on the panel cached there.
 */
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class PopupButton : MonoBehaviour, IButton
    {
        public Transform popupTransform;
        #region Built in methods
        private IPanel _panel;

        protected virtual void Awake()
        {
            _panel = popupTransform.GetComponent<IPanel>();
        }
        #endregion

        #region Button Methods
        public void Alert()
        {
        }

        public virtual void OnButtonPressed()
        {
            _panel.Open();
        }

        public void StopAlert()
        {
        }
        #endregion
    }
}
