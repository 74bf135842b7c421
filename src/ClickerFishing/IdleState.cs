/*
 * Idle player state: Start sets its name and type, runs the base start, then sets the animator's
 * animState to 0; Update and OnDisable add nothing.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class IdleState : State
    {
        public IdleState()
        {
        }

        protected override void Start()
        {
            stateName = "Idle";
            stateType = PlayerStateManager.StateType.Idle;

            base.Start();

            playerAnimator.SetInteger("animState", 0);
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
