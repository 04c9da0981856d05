/*
 * Spins the object about its local axes at the given degrees per second on each axis, scaled by
 * frame time so the speed doesn't depend on frame rate.
 */
using UnityEngine;

public class PlanetRotator : MonoBehaviour
{
	public float rotateSpeedX;
	public float rotateSpeedY;
	public float rotateSpeedZ;
	
	private void Update()
	{
		ApplyRotation();
	}
	
	private void ApplyRotation()
	{
		transform.Rotate(
			new Vector3(rotateSpeedX * Time.deltaTime, rotateSpeedY * Time.deltaTime, rotateSpeedZ * Time.deltaTime), Space.Self);
	}
}
