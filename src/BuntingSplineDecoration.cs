/*
 * Builds its flags once at Start and sways them every frame, without needing snap points.
 */
using UnityEngine;
using Pixelplacement;

public class BuntingSplineDecoration : BuntingSpline
{
	void Start()
	{
		ChangedSize();
	}

	public override void Update()
	{
		AnimateFlags();
	}

	public override void ChangedSize()
	{
		UpdateFlags();
	}
}
