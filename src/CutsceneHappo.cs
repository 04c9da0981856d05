using UnityEngine;

/// <summary>
/// This class should be added to any Happo that needs to be attached to a prop during transitions
/// </summary>
public class CutsceneHappo : MonoBehaviour {

	public GameObject cutsceneProp;
	public Vector3 cutscenePropLocalPos;
	public Vector3 cutscenePropLocalRot;
	public string propBoneName;
	
	public void AttachPropToHappo () {
		if (cutsceneProp == null) {
			return;
		}

		// The bone is searched anywhere under this Happo, not only among its direct children.
		Transform bone = MPUtilities.FindDeepChild (transform, propBoneName);
		if (bone != null) {
			// Parenting comes first because the position and rotation that follow are local to the
			// bone.
			cutsceneProp.transform.parent = bone;
			cutsceneProp.transform.localPosition = cutscenePropLocalPos;
			cutsceneProp.transform.localEulerAngles = cutscenePropLocalRot;
		} else {
			// If the bone is not found, the prop stays where it is and only a log is written.
			Debug.Log ("Happo bone " + propBoneName + " not found for prop " + transform.name);
		}
	}
}
