/*
 * Shifts and yaws the ship root sideways while steering is held, and lets it drift back to centre
 * when no touch is active.
 */
using UnityEngine;

public class SailingPayoffShip : MonoBehaviour
{
    public Transform shipRoot;

    /// <summary>
    /// Yaw is kept in this field rather than read back from the transform, whose Euler angles would
    /// come back in the 0 to 360 range.
    /// </summary>
    float localRotY;
    public float maxLocalRotY = 7.5f;
    public float rotSteerSpeed = 5f;

    public float maxLocalPosX = 5f;
    public float posSteerSpeed = 2f;

    public void SteerLeft()
    {
        Vector3 pos = shipRoot.localPosition;
        // Called every frame while held: at the defaults, the 5 unit limit is reached after 2.5
        // seconds and the 7.5 degree limit after 1.5 seconds.
        pos.x -= posSteerSpeed * Time.deltaTime;
        pos.x = Mathf.Clamp(pos.x, -maxLocalPosX, maxLocalPosX);
        shipRoot.localPosition = pos;

        localRotY -= rotSteerSpeed * Time.deltaTime;
        localRotY = Mathf.Clamp(localRotY, -maxLocalRotY, maxLocalRotY);
        shipRoot.localRotation = Quaternion.Euler(0f, localRotY, 0f);
    }

    public void SteerRight()
    {
        Vector3 pos = shipRoot.localPosition;
        pos.x += posSteerSpeed * Time.deltaTime;
        pos.x = Mathf.Clamp(pos.x, -maxLocalPosX, maxLocalPosX);
        shipRoot.localPosition = pos;

        localRotY += rotSteerSpeed * Time.deltaTime;
        localRotY = Mathf.Clamp(localRotY, -maxLocalRotY, maxLocalRotY);
        shipRoot.localRotation = Quaternion.Euler(0f, localRotY, 0f);
    }

    void Update()
    {
        if(!MPInput.GetTouched())
        {
            // Eases back by a frame-scaled fraction; at 60 frames per second that is about 0.4
            // percent of the remaining offset per frame.
            localRotY = Mathf.Lerp(localRotY, 0f, Time.deltaTime * 0.25f);
            shipRoot.localRotation = Quaternion.Euler(0f, localRotY, 0f);

            Vector3 pos = shipRoot.localPosition;
            pos.x = Mathf.Lerp(pos.x, 0f, Time.deltaTime * 0.25f);
            shipRoot.localPosition = pos;
        }
    }
}
