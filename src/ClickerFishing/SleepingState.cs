/*
 * Sleeping player state: Start sets its name and type, runs the base start, then sets animState to
 * 1 on the animator; Update is empty and OnDisable only calls the base.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class SleepingState : State
    {
        public SleepingState()
        {
        }

        protected override void Start()
        {
            stateName = "Sleeping";
            stateType = PlayerStateManager.StateType.Sleeping;

            base.Start();

            playerAnimator.SetInteger("animState", 1);
        }

        void Update()
        {
            
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
