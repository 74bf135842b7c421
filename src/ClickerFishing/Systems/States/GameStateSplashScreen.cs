/*
 * Splash state that records its start time and, from transitionTime seconds later, asks the global
 * GameStateManager every frame to switch to InGame; ChangeState drops the request once InGame is
 * current.
 */
using UnityEngine;
using TMPro;

namespace ClickerFishing.Systems.States
{
    public class GameStateSplashScreen : GameStateBase
    {
        public float transitionTime = 2.0f;
        private float _eventTime;

        public GameStateSplashScreen()
        {

        }

        public override void Start()
        {
            stateName = "SplashScreen";
            stateType = GameStateManager.StateType.SplashScreen;
            base.Start();

            _eventTime = Time.time;
        }

        protected override void OnDisable()
        {

        }

        public void Update()
        {
            if (Time.time - _eventTime >= transitionTime)
            {
                Global.Instance.GameStateManager.ChangeState(GameStateManager.StateType.InGame);
            }
        }
    }
}
