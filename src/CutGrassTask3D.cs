/*
 * Turns the linked mower and its collider on when the task is enabled, and resets then disables
 * the mower when it is disabled.
 */
using UnityEngine;

public class CutGrassTask3D : Task
{
	public LawnMowerCut3D lawnMower;

	public override void Enable()
	{
		base.Enable();
        lawnMower.enabled = true;
        showCompleteButton = true;
		lawnMower.GetComponent<Collider>().enabled = true;
	}

	public override void Disable()
	{
		base.Disable();

        lawnMower.Reset();

        lawnMower.enabled = false;
	}
}
