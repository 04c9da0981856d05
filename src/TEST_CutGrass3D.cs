/*
 * Steers a LawnMowerCut3D by touch. While a touch is held, a camera ray that hits this object's
 * collider sets the mower's target and turns driving on; the frame the touch ends turns driving
 * off.
 */
using UnityEngine;

public class TEST_CutGrass3D : MonoBehaviour
{
    private const float RaycastDistance = 1000f;

    public LawnMowerCut3D mower;
    public Camera       paintCamera;

    private Collider       m_collider;

    private void Awake()
    {
        m_collider  = GetComponent<Collider>();

        mower.MoveEvent +=  MowerMoved;
    }

    void MowerMoved(Vector3 pos)
    {
        var localPos = transform.InverseTransformPoint(pos);
    }

    private void Update()
    {
        if (MPInput.GetTouched())
        {
            Vector3 touchPos = MPInput.GetTouchLocation();
            Ray     ray      = paintCamera.ScreenPointToRay(touchPos);
            RaycastHit rayHit;

            if (m_collider.Raycast(ray, out rayHit, RaycastDistance))
            {
                mower.SetTarget(rayHit.point);

                mower.isDriving = true;
            }
        }

        // A non-zero end position marks the frame the touch ended.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            mower.isDriving = false;
        }
    }
}
