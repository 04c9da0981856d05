/*
 * Bobs the object up and down and rocks its rotation around the pose captured in Awake, using sine
 * waves of Time.time.
 */
using UnityEngine;

public class ShipOscillation : MonoBehaviour
{
    public float moveAmountY;
    public float moveSpeedY;

    public Vector3 rotateAmount = new Vector3(10f, 10f, 10f);
    public float rotateFrequency = 5f;

    Vector3 startPos;
    Vector3 startRot;

    void Awake()
    {
        startPos = transform.localPosition;
        startRot = transform.localEulerAngles;
    }

    void Update()
    {
        OscillatePosY();
        if(rotateFrequency != 0f)
        {
            UpdateRotation();
        }
    }

    void OscillatePosY()
    {
        Vector3 pos = transform.localPosition;
        // Only y is overwritten, so x and z moves made elsewhere are kept; the bob ranges over
        // startPos.y plus or minus moveAmountY.
        pos.y = startPos.y + (moveAmountY * Mathf.Sin(moveSpeedY * Time.time));
        transform.localPosition = pos;
    }

    void UpdateRotation()
    {
        // Maps the sine from -1..1 to 0..1, so t of 0.5 gives the start rotation and each axis
        // swings by up to rotateAmount either way.
        float t = 0.5f * (1 + Mathf.Sin(Time.time * rotateFrequency));
        float x = Mathf.Lerp(startRot.x - rotateAmount.x, startRot.x + rotateAmount.x, t);
        float y = Mathf.Lerp(startRot.y - rotateAmount.y, startRot.y + rotateAmount.y, t);
        float z = Mathf.Lerp(startRot.z - rotateAmount.z, startRot.z + rotateAmount.z, t);
        transform.localEulerAngles = new Vector3(x, y, z);
    }
}
