/*
 * Places the object at a camera viewport anchor when enabled. The anchor (0 to 1 per axis) and the
 * depth give a world point, and a local offset is then added on top.
 */
using UnityEngine;

public class AnchorObjectToCamera : MonoBehaviour
{
    public Camera viewCamera;
    public Vector2 anchor = Vector2.zero;
    public float distanceFromCamera = 5f;

    public Vector3 localPositionOffset = Vector3.zero;

	private void OnEnable()
	{
        UpdatePosition();
	}

	public void UpdatePosition()
    {
        Vector3 pos = viewCamera.ViewportToWorldPoint(new Vector3(anchor.x, anchor.y, distanceFromCamera));
        transform.position = pos;

        // The offset is added to the local position after the world placement, so under a parent
        // it is expressed in that parent's space.
        Vector3 localPos = transform.localPosition;
        localPos += localPositionOffset;
        transform.localPosition = localPos;
    }
}
