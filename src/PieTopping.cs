/*
 * Lets the player paint topping blobs onto a circular area. Touches are raycast against basePlane,
 * and only hits within pieRadius of its centre count. A touch-down creates a blob, or lifts the
 * nearest blob within minSpawnDistance by one step. Dragging fills the path since the last point
 * with evenly spaced blobs through SpawnTrail. currentPos holds the last valid point, or the
 * nullPositionPos sentinel, so a drag that leaves the pie never bridges a trail across the gap.
 * ClearPie removes everything.
 */
using UnityEngine;
using Pixelplacement;
public class PieTopping : MonoBehaviour
{
    public Camera touchCamera;

    public Collider basePlane;
    public Transform dummyBlob;
    public Transform blobHolder;
    Transform currentBlob;
    Vector3 currentPos;

    public float pieRadius = 0.12f;
    public float minSpawnDistance = 0.01f;
    public float minSphereScale = 0.75f, maxSphereScale = 1.00f;
    public float maxLift = 0.025f;
    public float liftSteps = 10.0f;

    /// <summary>
    /// Sentinel meaning "no previous point". It sits far outside any pie so it can't match a real
    /// hit.
    /// </summary>
    Vector3 nullPositionPos = Vector3.one * 999.0f;

    const float MaxRaycastDistance = 1000f;

    private void Awake()
    {
        // The dummy blob is only a template. Clones are switched on when they are created.
        dummyBlob.gameObject.SetActive(false);
    }

    void Update()
    {
        if (MPInput.GetTouchBegan())
        {
            var touchPos = MPInput.GetTouchLocation();

            Ray ray = touchCamera.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0.0f));

            if (basePlane.Raycast(ray, out RaycastHit hit, MaxRaycastDistance))
            {
                // Squared-distance test against the plane's centre: with pieRadius 0.12, hits
                // closer than 0.0144 squared count.
                if ((hit.point - basePlane.transform.position).sqrMagnitude < pieRadius * pieRadius)
                {
                    TryCreateBlob(hit.point);
                    currentPos = hit.point;
                }
                else
                {
                    currentPos = nullPositionPos;
                }
            }
            else
            {
                currentPos = nullPositionPos;
            }
        }
        else if (MPInput.GetTouched())
        {
            var touchPos = MPInput.GetTouchLocation();

            Ray ray = touchCamera.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0.0f));

            if (basePlane.Raycast(ray, out RaycastHit hit, MaxRaycastDistance))
            {
                if ((hit.point - basePlane.transform.position).sqrMagnitude < pieRadius * pieRadius)
                {
                    // On re-entering the pie, the first point is only stored, so no trail is drawn
                    // from where the finger left.
                    if (currentPos == nullPositionPos)
                    {
                        currentPos = hit.point;
                    }
                    else if ((hit.point - currentPos).sqrMagnitude > minSpawnDistance * minSpawnDistance)
                    {
                        // A trail is drawn only after the finger moves more than minSpawnDistance,
                        // so the step count in SpawnTrail is at least 1.
                        SpawnTrail(hit.point, currentPos);
                        currentPos = hit.point;
                    }
                }
                else
                {
                    currentPos = nullPositionPos;
                }
            }
            else
            {
                currentPos = nullPositionPos;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(basePlane.transform.position, pieRadius);
    }

    void TryCreateBlob(Vector3 pos)
    {
        Transform nearbyBlob = CheckBlobs(pos);

        if (nearbyBlob != null)
        {
            Vector3 blobPos = nearbyBlob.localPosition;

            // One lift step is maxLift / liftSteps, which is 0.0025 with the defaults. A blob
            // rises only while below 0.0225, so about nine stacked taps raise it and the tween
            // then stops.
            if (blobPos.y < maxLift - (maxLift / liftSteps))
            {
                blobPos.y = Mathf.Min(blobPos.y + (maxLift / liftSteps), maxLift);
                Tween.LocalPosition(nearbyBlob.transform, blobPos, 0.25f, 0f, Tween.EaseInOut);
            }
        }
        else
        {
            // A new blob is cloned at the world hit point under blobHolder and grows from zero to
            // a random scale between 0.75 and 1 over 0.25 s.
            currentBlob = Instantiate(dummyBlob, pos, Quaternion.identity, blobHolder);
            currentBlob.gameObject.SetActive(true);
            currentBlob.transform.localScale = Vector3.zero;
            Tween.LocalScale(currentBlob, Vector3.one * Random.Range(minSphereScale, maxSphereScale), 0.25f, 0f, Tween.EaseInOut);
        }
    }

    /// <summary>
    /// Returns the closest child of blobHolder strictly within minSpawnDistance, or null if there
    /// is none. Distance uses world X and Z only, so lifted blobs still match the point below them.
    /// </summary>
    Transform CheckBlobs(Vector3 pos)
    {
        Transform nearestBlob = null;
        float minSqrMagnitude = minSpawnDistance * minSpawnDistance;

        for (int i = 0; i < blobHolder.childCount; ++i)
        {
            Transform blob = blobHolder.GetChild(i);
            Vector2 offset = new Vector2(blob.position.x - pos.x, blob.position.z - pos.z);    /// in world space

            float sqrMagnitude = offset.sqrMagnitude;
            if (sqrMagnitude < minSpawnDistance * minSpawnDistance)
            {
                if (sqrMagnitude < minSqrMagnitude)
                {
                    nearestBlob = blob;
                    minSqrMagnitude = sqrMagnitude;
                }
            }
        }

        return nearestBlob;
    }

    /// <summary>
    /// The gap is split into floor(length / minSpawnDistance) equal steps, and the last blob lands
    /// on the touch point. For example, 0.035 with spacing 0.01 gives 3 steps of about 0.0117. Each
    /// point may lift an existing blob instead of creating a new one.
    /// </summary>
    void SpawnTrail(Vector3 touch, Vector3 last)
    {
        Vector3 offset = touch - last;
        var magnitude = offset.magnitude;
        int steps = (int)(magnitude / minSpawnDistance);
        float step = magnitude / steps;

        offset.Normalize();

        for (float i = 1; i <= steps; ++i)
        {
            var newPos = last + offset * step * i;
            TryCreateBlob(newPos);
        }
    }

    public void ClearPie()
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same and indexing
        // by i reaches every child.
        for (int i = 0; i < blobHolder.childCount; ++i)
        {
            Destroy(blobHolder.GetChild(i).gameObject);
        }

        currentBlob = null;
        // Resetting the last point keeps the next drag from trailing out of the cleared area.
        currentPos = nullPositionPos;
    }
}
