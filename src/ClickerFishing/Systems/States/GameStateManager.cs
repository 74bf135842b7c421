/*
 * Switches game states by swapping a child object. Awake takes the first GameStateBase among the
 * children as the current component. ChangeState ignores a request for the state that is already
 * current. SetState destroys the current state object, creates a new State object under this
 * transform and adds the matching component.
 */
using UnityEngine;

namespace ClickerFishing.Systems.States
{
    public class GameStateManager : MonoBehaviour
    {
        public enum StateType
        {
            Null = 0,
            SplashScreen = 1,
            InGame = 2,
        }

        public StateType currentState;
        public GameObject currentStateObj;
        
        private GameStateBase currentStateComponent;

        public void Awake()
        {
            currentStateComponent = GetComponentInChildren<GameStateBase>();
        }

        public void ChangeState(StateType targetState)
        {
            if (targetState != currentState)
            {
                SetState(targetState);
            }
        }

        private void SetState(StateType targetState)
        {
            Destroy(currentStateObj);
            currentStateObj = Instantiate(new GameObject("State"), transform);

            switch (targetState)
            {
                case StateType.InGame:
                    currentStateComponent = currentStateObj.AddComponent<GameStateInGame>();
                    currentState = StateType.InGame;
                    break;
                // Only InGame is handled; any other target logs an error and leaves currentState
                // unchanged.
                default:
                    Debug.LogError("GameStateManager: Target StateType could not be found.");
                    break;
            }
        }
    }
}
