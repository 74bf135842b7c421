/*
 * Big-fish player state: Start sets its name and type, runs the base start, then sets the
 * animator's animState to 3; OnDisable only calls the base.
 */
using ClickerFishing;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class BigFishState : State
    {
        public BigFishState()
        {
        }

        protected override void Start()
        {
            stateName = "BigFish";
            stateType = PlayerStateManager.StateType.BigFish;

            base.Start();

            playerAnimator.SetInteger("animState", 3);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
