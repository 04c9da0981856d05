/*
 * Hangs a row of flags on a spline between two anchors and makes them sway once both ends are
 * attached to snap points. When the spline's shape changes, ChangedSize first levels the two
 * tangent handles and then has UpdateFlags throw away every flag and build a new set. The number
 * of flags comes from the polyline the line renderer is drawing. Their positions come from the
 * spline itself. Each flag stores the rotation it was placed with, and AnimateFlags goes back to
 * that rotation every frame before adding a sine tilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

public class BuntingSpline : MonoBehaviour
{
	public Spline spline;
	public LineRenderer lineRenderer;
	public GameObject startAnchor;
	public GameObject startAnchorOutTangent;
	public GameObject endAnchor;
	public GameObject endAnchorInTangent;
	/// <summary>
	/// Local y given to the tangent handle of whichever anchor is lower. The other tangent then
	/// takes the same world height.
	/// </summary>
	public float anchorOffsetY = -150f;
	public BuntingFlag flagPrefab;
	public Material[] flagMaterials;
	/// <summary>
	/// Used only to work out how many flags there are. The flags are then spread evenly, so the
	/// real spacing differs from this value.
	/// </summary>
	public float distanceBetweenFlags = 60f;
	public float flagToRopeOffsetZ = 2f;

	public float animateFlagsVariancePosX = 0.002f;
	public float animateFlagsSpeed = 2f;
	public float animateFlagsToAngle = 30f;

	private BuntingSnapPoint startSnapPoint;
	private BuntingSnapPoint endSnapPoint;
	private float splineLength;
	/// <summary>
	/// Flags owned by this rope. UpdateFlags destroys and replaces all of them, even when the count
	/// has not changed.
	/// </summary>
	private List<BuntingFlag> activeFlags = new List<BuntingFlag>();

	private void Awake()
	{
		spline.OnSplineShapeChanged += ChangedSize;
	}

	// prevents unused renderers getting jumbled in view
	void OnEnable(){
		// Waits 0.1 s. EnableRenderer looks up the LineRenderer on this GameObject instead of
		// using the lineRenderer field.
		Invoke("EnableRenderer", 0.1f);
	}

	void EnableRenderer(){
		GetComponent<LineRenderer> ().enabled = true;
	}

	/// <summary>
	/// Moves the start anchor onto the snap point. Update only animates once both the start and end
	/// snap points are set.
	/// </summary>
	public void SetStartSnapPoint(BuntingSnapPoint snapPoint)
	{
		startSnapPoint = snapPoint;
		startAnchor.transform.position = startSnapPoint.transform.position;
		AudioController.Play("party_bunting_start");
	}

	public void SetEndSnapPoint(BuntingSnapPoint snapPoint)
	{
		endSnapPoint = snapPoint;
		endAnchor.transform.position = endSnapPoint.transform.position;
		AudioController.Play("party_bunting_end");
	}

	/// <summary>
	/// Moves the end anchor without setting endSnapPoint, so flag animation stays off until
	/// SetEndSnapPoint is called.
	/// </summary>
	public void SetEndAnchorPosition(Vector3 pos)
	{
		endAnchor.transform.position = pos;
	}

	public BuntingSnapPoint GetStartSnapPoint()
	{
		return startSnapPoint;
	}

	public BuntingSnapPoint GetEndSnapPoint()
	{
		return endSnapPoint;
	}

	/// <summary>
	/// Tangents are levelled first because UpdateFlags samples spline positions and directions that
	/// depend on them.
	/// </summary>
	public virtual void ChangedSize()
	{
		UpdateAnchorPositionsY();
		UpdateFlags();
	}

	public void SetForceUpdateSize()
	{
		StartCoroutine(DelayUpdateSize());
	}

	private IEnumerator DelayUpdateSize()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ChangedSize();
	}

	/// <summary>
	/// Adds up the straight distances between consecutive renderer points, which slightly
	/// undershoots the curve. For example, points (0,0,0), (3,4,0), (3,4,12) give 5 + 12 = 17. With
	/// fewer than two points it returns 0.
	/// </summary>
	private float GetRoughSplineLength()
	{
		Vector3[] pointList = new Vector3[lineRenderer.positionCount];
		lineRenderer.GetPositions(pointList);

		float tempSplineLength = 0;
		for (int i = 0; i < pointList.Length - 1; i++)
		{
			tempSplineLength += Vector3.Distance(pointList[i], pointList[i + 1]);
		}
		return tempSplineLength;
	}

	public void UpdateFlags()
	{
		float roughSplineLength = GetRoughSplineLength();
		// Two flags are removed from the count. A length of 300 at spacing 60 gives 5 − 2 = 3
		// flags. Any length under 180 gives zero or a negative count, and the loop then creates
		// nothing.
		int numberOfFlags = (int)Mathf.Floor(roughSplineLength / distanceBetweenFlags) - 2;

		foreach (BuntingFlag flag in activeFlags)
		{
			Destroy(flag.gameObject);
		}
		activeFlags.Clear();

		// instantiate them
		for (int i = 0; i < numberOfFlags; i++)
		{
			BuntingFlag flag = Instantiate(flagPrefab, transform);
			flag.gameObject.SetActive(true);
			activeFlags.Add(flag);
		}

		// position them on the spline and set material
		for (int i = 0; i < activeFlags.Count; i++)
		{
			BuntingFlag flag = activeFlags[i];

			// t = (i+1)/(n+1) leaves an equal gap at both ends. With 3 flags, t is 0.25, 0.5 and
			// 0.75.
			float t = 1.0f / (activeFlags.Count + 1) * (i + 1);
			Vector3 pos = spline.GetPosition(t);
			pos.z += flagToRopeOffsetZ;
			flag.transform.position = pos;

			Vector3 forwardDir = spline.Forward(t);

			// When the rope runs from right to left, the spline's forward direction is flipped so
			// the flags face the same way either way.
			if(startAnchor.transform.position.x > endAnchor.transform.position.x)
			{
				forwardDir = -forwardDir;
			}

			flag.transform.forward = forwardDir;
			flag.transform.Rotate(-90f, 0f, 90f, Space.Self);
			// The rest rotation is saved after the fixed correction so AnimateFlags can restore it
			// each frame.
			flag.defaultRotation = flag.transform.localEulerAngles;

			MeshRenderer mr = flag.GetComponent<MeshRenderer>();
			// Materials repeat in order by index. An empty flagMaterials array makes the modulo
			// throw.
			mr.material = flagMaterials[i % flagMaterials.Length];
		}
	}

	public virtual void Update()
	{
		if (startSnapPoint != null && endSnapPoint != null)
		{
			AnimateFlags();
		}
	}

	public void AnimateFlags()
	{
		for (int i = 0; i < activeFlags.Count; i++)
		{
			BuntingFlag flag = activeFlags[i];
			// Offsetting time by x makes neighbouring flags sway out of step. At 0.002, flags 60
			// units apart are 0.12 s apart.
			float normalTime = Time.time + (flag.transform.position.x * animateFlagsVariancePosX);
			// The tilt swings between ±animateFlagsToAngle. At speed 2, one full swing takes about
			// 3.14 s.
			float angle = Mathf.Sin(normalTime * animateFlagsSpeed) * animateFlagsToAngle;
			// Restoring the rest rotation before rotating about local x stops the tilt from
			// building up frame after frame.
			flag.transform.localEulerAngles = flag.defaultRotation;
			flag.transform.Rotate(angle, 0f, 0f, Space.Self);
		}
	}

	void UpdateAnchorPositionsY()
	{
		float startY = startAnchor.transform.position.y;
		float endY = endAnchor.transform.position.y;

		// The lower anchor's tangent gets the local offset, and ties go to the end anchor. The
		// other tangent copies only that world y and keeps its own x and z.
		if(startY < endY)
		{
			startAnchorOutTangent.transform.localPosition = new Vector3(0f, anchorOffsetY, 0f);

			Vector3 pos = endAnchorInTangent.transform.position;
			pos.y = startAnchorOutTangent.transform.position.y;
			endAnchorInTangent.transform.position = pos;
		}
		else
		{
			endAnchorInTangent.transform.localPosition = new Vector3(0f, anchorOffsetY, 0f);

			Vector3 pos = startAnchorOutTangent.transform.position;
			pos.y = endAnchorInTangent.transform.position.y;
			startAnchorOutTangent.transform.position = pos;
		}
	}
}
