/*
 * Holds a duration, a fish multiplier, an active flag and a chance that grows by
 * chanceIncreasePerAction with each IncreaseCurrentChance call, with Init, Activate and Deactivate
 * left virtual and empty.
 */
using UnityEngine;

public class Event : MonoBehaviour
{
    public float baseDuration;
    public float baseChance;
    public float chanceIncreasePerAction;

    public float fishMultiplier;

    protected float durationLeft;
    protected float currentChance;
    protected bool isActive;

    public virtual void Init()
    {

    }

    public virtual void Activate()
    {

    }

    public virtual void Deactivate()
    {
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
}
