using UnityEngine;

public class GoalkeeperColliderSetter : MonoBehaviour {
	public void ApplyColliderToHappo() {
		// Apply a collider to the root bone, so the relevent collider layer can hit it
		Transform rootBone = MPUtilities.FindDeepChild(transform, "Root_M");
		rootBone.gameObject.layer = LayerMask.NameToLayer("Happo");

		CapsuleCollider capsuleCollider = rootBone.gameObject.AddComponent<CapsuleCollider>();
		// The capsule lies along X, 1.2 long and offset -0.25, to follow the diving body.
		capsuleCollider.direction = 0;		// X-axis
		capsuleCollider.radius = 0.33f;
		capsuleCollider.height = 1.2f;
		capsuleCollider.center = new Vector3(-0.25f, 0f, 0f);
	}
}
