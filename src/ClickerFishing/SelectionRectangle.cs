/*
 * Moves a highlight onto a target and scales it 0.05 larger than the target. Its pulse then scales
 * between the target's x scale and 0.05 below it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing {
    public class SelectionRectangle : MonoBehaviour {

        private SimplePulse pulse;

        private void Awake() {
            pulse = GetComponent<SimplePulse>();
        }

        public void Show(Transform target) {
            transform.position = target.position;
            gameObject.SetActive(true);
            transform.localScale = new Vector3(target.localScale.x + .05f, target.localScale.y + .05f, target.localScale.z);
            pulse.maxScale = target.localScale.x;
            pulse.minScale = target.localScale.x -.05f;
        }
    }
}
