/*
 * Base behaviour for one tutorial step. A subclass sets state, stateName, view and finger fields
 * in its Start before calling base.Start, which finds the parent TutorialManager and subscribes to
 * the camera's view events. The subclass sets stateCompleted when its goal is met, and Update then
 * raises TutorialStateCompletedEvent. OnDisable closes any text box, unsubscribes and hides the
 * finger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine.UI;
using TMPro;

namespace ClickerFishing.Tutorial
{
    public class TutorialState : MonoBehaviour
    {
        public delegate void TutorialStateCompleted();
        public event TutorialStateCompleted TutorialStateCompletedEvent;

        public TutorialManager.TutorialStateType state;

        public string stateName = string.Empty;
        public CameraMovement.View tutorialView;
        public Vector3 fingerStartPos;
        public Vector3 fingerTargetPos;

        protected bool stateCompleted;
        protected TutorialManager tutorialManager;
        protected FingerSpriteMover.Movement fingerMovement;

        protected TutorialPopup tutorialTextBox;
        protected string titleLocalizationKey;
        protected string messageLocalizationKey;

        public TutorialPopup TextBox
        {
            get
            {
                return tutorialTextBox;
            }
        }

        protected virtual void Start()
        {
            Debug.Log("Tutorial: " + stateName + " started.");
            tutorialManager = GetComponentInParent<TutorialManager>();
            Globals.Instance.CameraMovement.ViewChangedEvent += HandleViewChanged;
            Globals.Instance.CameraMovement.ViewChangingEvent += HandleViewChanging;
        }

        protected virtual void HandleViewChanging(CameraMovement.View newView)
        {
            // Every view change hides the finger first, and subclasses show it again in
            // HandleViewChanged once the new view is known.
            tutorialManager.fingerSprite.Hide();
        }

        protected virtual void HandleViewChanged(CameraMovement.View newView)
        {

        }

        protected virtual IEnumerator GetFingerStartingPos(CameraMovement.View newView)
        {
            // Waits one frame, then runs HandleViewChanged with the given view, so a step places
            // its finger for the starting view with the same code as a real view change.
            yield return null;

            HandleViewChanged(newView);
        }

        protected virtual void OnDisable()
        {
            if (tutorialTextBox != null)
            {
                tutorialTextBox.Close();
            }

            if (UIManager.Instance != null)
            {
                UIManager.Instance.camMovement.ViewChangedEvent -= HandleViewChanged;
                Globals.Instance.CameraMovement.ViewChangingEvent -= HandleViewChanging;
            }

            Debug.Log("Tutorial: " + stateName + " completed!");
            tutorialManager.fingerSprite.Hide();

        }

        protected virtual void Update()
        {
            // The event fires on every frame while stateCompleted stays true and the object stays
            // enabled, not just once.
            if (stateCompleted)
            {
                if (TutorialStateCompletedEvent != null)
                {
                    TutorialStateCompletedEvent();
                }
            }
        }

        public virtual bool TextBoxActive()
        {
            // Only a TutorialTextBox counts, so any other TutorialPopup returns false even while
            // it is shown.
            if (tutorialTextBox != null && tutorialTextBox is TutorialTextBox)
            {
                return tutorialTextBox.gameObject.activeInHierarchy;
            }

            return false;
        }

        public virtual bool HasMessage()
        {
            // Unlike TextBoxActive, this counts any assigned popup, whether it is visible or not.
            if (tutorialTextBox != null)
            {
                return true;
            }

            return false;
        }

        public virtual void UpdateText()
        {
            // Passes the message key before the title key, and throws if TextBox is unassigned.
            TextBox.UpdateText(messageLocalizationKey, titleLocalizationKey);
        }
    }
}
