/*
 * Holds the timed boost state that Rain and Rainbow share: time left, a chance that grows with
 * each action, an active flag, and an EventUpdated notification. EventUpdated is raised with true
 * on a fresh start or a reactivation, and with false on deactivation. Rain and Rainbow count
 * durationLeft down in their own Update and call DeactivateBuff once it reaches zero.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing
{
    public abstract class Buff : MonoBehaviour
    {
        public delegate void EventToggled(bool started);

        public EventManager.EventName eventName;

        public BuffType type;
        public float baseDuration;

        public float fishMultiplier;

        public float baseChance;
        public float chanceIncreasePerAction;

        public float durationLeft;
        public float currentChance;
        protected bool isActive;

        protected Player _player;

        public event EventToggled EventUpdated;

        public virtual void Init()
        {
            _player = FindObjectOfType<Player>();
        }

        public enum BuffType
        {
            Null = 0,
            Active = 1,
            Passive = 2,
        }

        public virtual void ActivateBuff()
        {
            ActivateBuff(baseDuration);
        }

        /// <summary>
        /// On a fresh start the time is scaled by the Lucky perk: baseDuration 30 with multiplier
        /// 1.5 adds 45 seconds. Calling again while active adds the unscaled duration. Either way
        /// durationLeft is added to rather than replaced, and the chance goes back to baseChance.
        /// </summary>
        public virtual void ActivateBuff(float duration)
        {
            if(!isActive)
            {
                isActive = true;
                currentChance = baseChance;
                durationLeft += duration * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Lucky);

                if(EventUpdated != null)
                {
                    EventUpdated(true);
                }
            }
            else
            {
                durationLeft += duration;
                currentChance = baseChance;
            }

        }

        /// <summary>
        /// Sets the remaining time outright with no perk scaling, and activates the GameObject
        /// before raising EventUpdated(true).
        /// </summary>
        public virtual void ReactivateBuff(float durationLeft)
        {
            isActive = true;
            this.durationLeft = durationLeft;
            gameObject.SetActive(true);

            if (EventUpdated != null)
            {
                EventUpdated(true);
            }
        }

        public virtual void DeactivateBuff()
        {
            isActive = false;
            if (EventUpdated != null)
            {
                EventUpdated(false);
            }

        }

        public void IncreaseCurrentChance()
        {
            currentChance += chanceIncreasePerAction;
        }

        public float GetCurrentChance()
        {
            return currentChance;
        }

        public bool IsActivated()
        {
            return isActive;
        }

        public float GetDurationLeft()
        {
            return durationLeft;
        }

        /// <summary>
        /// Clamped at 0, so the subclasses' durationLeft &lt;= 0 check ends a buff even when the
        /// last step overshoots.
        /// </summary>
        public void ReduceDuration(float seconds)
        {
            durationLeft = Mathf.Max(durationLeft - seconds, 0);
        }
    }
}
