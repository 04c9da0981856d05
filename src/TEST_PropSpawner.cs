/*
 * Test helper that spawns props by dragging. A touch-down on this object's collider records the
 * start point. Dragging far enough from it clones dummyProp and hands the clone to the board,
 * which then drags it. A zero touchStart means no drag is armed, and every touch release resets
 * it.
 */
using UnityEngine;

public class TEST_PropSpawner : MonoBehaviour
{
    public TEST_SpinBoard board;

    public Camera touchCamera;
    public Transform dummyProp;

    private Collider m_collider;
    private Vector3 touchStart;
    public float spawnDistance = 10f;
    public float spawnOffset = 0.1f;

    const float MaxRaycastDistance = 1000f;

    // Start is called before the first frame update
    void Start()
    {
        // The collider is looked up on this same GameObject and is used only for the touch-down
        // raycast.
        m_collider = GetComponent<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        if (MPInput.GetTouchBegan())
        {
            Vector3 touch = MPInput.GetTouchLocation();
            Ray ray = touchCamera.ScreenPointToRay(touch);
            if (m_collider.Raycast(ray, out RaycastHit hit, MaxRaycastDistance))
            {
                touchStart = touch;
            }
        }
        else if (MPInput.GetTouched() && touchStart != Vector3.zero)
        {
            Vector3 touch = MPInput.GetTouchLocation();
            // spawnDistance is compared with the squared screen distance, so the default 10 means
            // a drag of about 3.2 pixels. IsPropSet blocks more spawns while the board already
            // holds a prop.
            if ((!board.IsPropSet()) && ((touch - touchStart).sqrMagnitude >= spawnDistance))
            {
                // The clone is shifted spawnOffset along negative z from the template and placed
                // under this object's parent.
                Transform prop = Instantiate(dummyProp, dummyProp.position + Vector3.back * spawnOffset, dummyProp.rotation, transform.parent);
                board.SetProp(prop);
            }
        }

        // A separate check, so a release clears the armed drag whichever branch ran this frame.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            touchStart = Vector3.zero;
        }
    }
}
