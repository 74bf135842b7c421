/*
 * Fishing player state: Start sets its name and type before running the base start, and sets no
 * animator value; Update does nothing.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class FishingState : State
    {
        public FishingState()
        {
        }

        protected override void Start()
        {
            stateName = "Fishing";
            stateType = PlayerStateManager.StateType.Fishing;

            base.Start();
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
