/*
 * Base for game states; each subclass sets its stateType and stateName in Start, then calls
 * base.Start.
 */
using UnityEngine;

namespace ClickerFishing.Systems.States
{
    public class GameStateBase : MonoBehaviour
    {
        public GameStateManager.StateType stateType;
        public string stateName = string.Empty;

        public virtual void Start()
        {

        }

        protected virtual void OnDisable()
        {

        }
    }
}
