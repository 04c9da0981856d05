using UnityEngine;

/// <summary>
/// Use this class to create a draggable sticker from an image and place it on a specified wheel using decorate wheel.
/// This class must be attached to a GameObject with a Collider so it may be clicked.
/// </summary>
public class WheelStickerSpawner : MonoBehaviour
{
    /// <summary>
    /// Purpose: drag out a sticker from this spawner and hand its texture to the wheel.
    /// </summary>
    private const float MaxRaycastDistance = 1000f;

    public Texture2D stickerTexture;
    public DecorateWheel decorationWheel;
    public Camera touchCamera;
    public Transform stickerTransform; //Transform which, as it's moved around, indicates to the player that they're dragging the sticker texture here.
    public float spawnDistance = 10f;
    public float spawnOffset = .1f;

    private Collider m_collider;
    private Vector3 touchStart;
    private bool draggingSticker;

    private void Start()
    {
        m_collider = GetComponent<Collider>();
    }

    private void Update()
    {
        if (MPInput.GetTouchBegan())
        {
            Vector3 touch = MPInput.GetTouchLocation();
            Ray ray = touchCamera.ScreenPointToRay(touch);
            RaycastHit result;

            //Checks to see if the user clicked ON this sticker spawner.
            if (m_collider.Raycast(ray, out result, MaxRaycastDistance))
            {
                //We can drag this sticker around!
                touchStart = touch;
            }
        }

        else if (MPInput.GetTouched() && touchStart != Vector3.zero)
        {
            Vector3 currentLocation = MPInput.GetTouchLocation();

            // The drag must pass spawnDistance as a squared screen distance: 10 means about 3.2
            // pixels.
            if (!draggingSticker && (currentLocation - touchStart).sqrMagnitude >= spawnDistance)
            {
                //Once we're a certain distance away from this sticker spawner, we can start sticking.
                stickerTransform.gameObject.SetActive(true);
                draggingSticker = true;
                decorationWheel.SetSelectedSticker(stickerTexture);
            }

            else if (draggingSticker)
            {
                //Move our sticker with the user's touch.
                float wheelToCameraDistance = transform.position.z - touchCamera.transform.position.z;
                // The small extra depth puts the sticker just past the spawner's plane as seen
                // from the camera.
                wheelToCameraDistance += .01f;
                Vector3 newWorldPos = touchCamera.ScreenToWorldPoint(new Vector3(currentLocation.x, currentLocation.y, wheelToCameraDistance));
                stickerTransform.transform.position = newWorldPos;
            }
        }

        // Any touch release anywhere resets the drag, whether or not it began here.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            //Reset our sticker.
            touchStart = Vector3.zero;
            stickerTransform.transform.localPosition = Vector3.zero;
            stickerTransform.gameObject.SetActive(false);
            draggingSticker = false;
        }
    }
}
