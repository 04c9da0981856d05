/*
 * Food prop that always detaches with reset forced true, ignoring the caller's flag.
 */
using UnityEngine;

public class FoodProp : HappoProp {
	public override void DetachFromHappo(Happo happo, bool reset = false) {
		base.DetachFromHappo(happo, true);
	}
}
