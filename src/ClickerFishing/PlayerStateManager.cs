/*
 * Keeps a single child GameObject holding the component for the player's current state, and swaps
 * it when the state changes. ChangeState ignores a request for the current type; for any other
 * type it destroys the old object, and SetState builds a new one under this transform. Each State,
 * on Start, finds the Player on itself or a parent and caches its animator.
 */
using UnityEngine;

namespace ClickerFishing
{
    public class PlayerStateManager : MonoBehaviour
    {
        #region Readonly Properties
        public StateType CurrentState
        {
            get { return _currentStateType; }
        }
        #endregion
        #region Serialized Fields
        /// <summary>
        /// Serialized starting value. If it already equals the first type requested, ChangeState
        /// creates no state object.
        /// </summary>
        [SerializeField] private StateType _currentStateType;
        [SerializeField] private GameObject _stateObject;
        #endregion

        #region Class methods

        public void ChangeState(StateType type)
        {
            if (_currentStateType != type)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old and new state
                // objects exist side by side until then.
                Destroy(_stateObject);
                SetState(type);
            }
        }

        /// <summary>
        /// Each state lives on its own child object named after State. For StateType.Null the
        /// object is created without a component.
        /// </summary>
        private void SetState(StateType type)
        {
            _stateObject = new GameObject(typeof(State).Name);
            _stateObject.transform.SetParent(transform);
            switch (type)
            {
                case StateType.Idle:
                    _stateObject.AddComponent<IdleState>();
                    _currentStateType = StateType.Idle;
                    break;
                case StateType.Sleeping:
                    _stateObject.AddComponent<SleepingState>();
                    _currentStateType = StateType.Sleeping;
                    break;
                case StateType.Fishing:
                    _stateObject.AddComponent<FishingState>();
                    _currentStateType = StateType.Fishing;
                    break;
                case StateType.BigFish:
                    _stateObject.AddComponent<BigFishState>();
                    _currentStateType = StateType.BigFish;
                    break;
                // Null leaves an empty child object with no state component.
                case StateType.Null:
                    _currentStateType = StateType.Null;
                    break;
            }
        }
        #endregion


        #region Classes and Enumerations
        public enum StateType
        {
            Null,
            Idle,
            Sleeping,
            Fishing,
            BigFish
        }
        #endregion
    }

    public class State : MonoBehaviour
    {
        protected PlayerStateManager.StateType stateType;
        protected Animator playerAnimator;
        protected Player player;
        protected string stateName = string.Empty;

        /// <summary>
        /// Needs a Player on this object or one of its ancestors, which holds when the manager sits
        /// under the Player.
        /// </summary>
        protected virtual void Start()
        {
            player = GetComponentInParent<Player>();
            playerAnimator = player.GetAnimator();
        }

        protected virtual void OnDisable()
        {
        }

    }
}
