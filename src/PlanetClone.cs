/*
 * Each frame, places this object at the target planet's world position shifted in X and Y by
 * positionOffset, and copies the target's first-child rotation onto this object's first child.
 */
using UnityEngine;

public class PlanetClone : MonoBehaviour
{
	public Transform planetToCopy;
	public Vector2 positionOffset;
	
	private void Update()
	{
		CopyPositionAndRotation();
	}
	
	private void CopyPositionAndRotation()
	{
		transform.GetChild(0).rotation = planetToCopy.GetChild(0).rotation;
		
		Vector3 position = planetToCopy.transform.position;
		position.x += positionOffset.x;
		position.y += positionOffset.y;
		transform.position = position;
	}
}
