/*
 * Base payoff task: Enable turns off the tap collider, Setup turns the target collider on, and
 * Disable turns it off, each only when assigned.
 */
using UnityEngine;

public class Payoff : Task
{
    public override void Enable()
    {
        base.Enable();

        if (tapCollider != null)
        {
            tapCollider.enabled = false;
        }
    }

    public override void Disable()
    {
        base.Disable();

        if (targetCollider != null)
        {
            targetCollider.enabled = false;
        }
    }

    public virtual void Setup()
    {
        if (targetCollider != null)
        {
            targetCollider.enabled = true;
        }
    }
}
