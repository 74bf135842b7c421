using System.Collections;
using TMPro;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    /// <summary>
    /// The tutorial's pointing finger. It rests on a point, slides from one point to another over
    /// and over, or follows a transform. Hiding deactivates its object, so the tutorial manager's
    /// per-frame Renderer toggling cannot bring a hidden finger back; only Show does.
    /// </summary>
    public class FingerSpriteMover : MonoBehaviour
    {
        public enum Movement
        {
            None,
            OneDirection
        }

        public TextMeshProUGUI helperText;

        [SerializeField] private float moveDuration = 1f;
        [SerializeField] private float pauseDuration = 0.5f;

        private Transform _followTarget;
        private TutorialManager _tutorialManager;
        private Vector3 _baseScale = Vector3.one;

        private void Awake()
        {
            _baseScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }

        private void Update()
        {
            // A finger shown on a transform stays on it while the target moves, for example a
            // button that is laid out again.
            if (_followTarget != null)
            {
                transform.position = _followTarget.position;
            }
        }

        /// <summary>
        /// Shows the finger at start. With OneDirection it slides to target, waits and starts
        /// again; with None it rests at start. mirrored flips the finger horizontally, for the
        /// view buttons at the screen edge.
        /// </summary>
        public void Show(Vector3 start, Vector3 target, Movement movement, bool mirrored)
        {
            _followTarget = null;
            gameObject.SetActive(true);
            StopAllCoroutines();
            transform.localScale = new Vector3(mirrored ? -_baseScale.x : _baseScale.x, _baseScale.y, _baseScale.z);
            transform.position = start;

            if (movement == Movement.OneDirection)
            {
                StartCoroutine(MoveOneDirection(start, target));
            }
        }

        /// <summary>
        /// Shows the finger on the target and keeps it there. A null target hides the finger.
        /// </summary>
        public void Show(Transform target)
        {
            if (target == null)
            {
                Hide();
                return;
            }

            Show(target.position, target.position, Movement.None, false);
            _followTarget = target;
        }

        public void Hide()
        {
            _followTarget = null;
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Points at the view button that leads from current to target: the lake button for the
        /// Contraptions view, the perk button for Upgrades, and the current view's own button to
        /// go back to Main.
        /// </summary>
        public void PointViewButton(CameraMovement.View current, CameraMovement.View target)
        {
            if (_tutorialManager == null)
            {
                _tutorialManager = FindObjectOfType<TutorialManager>();
            }

            CameraMovement.View buttonView = target == CameraMovement.View.Main ? current : target;
            Transform button = null;
            if (buttonView == CameraMovement.View.Contraptions)
            {
                button = _tutorialManager.lakeButton;
            }
            else if (buttonView == CameraMovement.View.Upgrades)
            {
                button = _tutorialManager.perkButton;
            }

            if (button == null)
            {
                Hide();
                return;
            }

            Show(button.position, button.position, Movement.None, true);
        }

        public void ShowHelperText(string text)
        {
            helperText.text = text;
        }

        private IEnumerator MoveOneDirection(Vector3 start, Vector3 target)
        {
            while (true)
            {
                float t = 0f;
                while (t < moveDuration)
                {
                    t += Time.deltaTime;
                    transform.position = Vector3.Lerp(start, target, Mathf.Clamp01(t / moveDuration));
                    yield return null;
                }

                yield return new WaitForSeconds(pauseDuration);
                transform.position = start;
            }
        }
    }
}
