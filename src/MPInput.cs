/*
 * Turns mouse and touch input into static queries for press, hold, release and position, so
 * callers need no platform checks of their own. Desktop players and editors read the left mouse
 * button, while iPhone and Android read only the first touch. The positions returned can be passed
 * to TouchingLayer or TouchingGameObject, which cast a ray from a camera to find what lies under
 * that screen point. On any unlisted platform, the platform-checked queries fall back to false, 0
 * or Vector2.zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MPInput
{
    /// <summary>
    /// Touching back button or Esc on PC
    /// </summary>
    public static bool GetTouchBack()
    {
        // On Android, Unity reports the hardware back button as KeyCode.Escape, so the mobile
        // platforms can share this check with desktop.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                return true;
            }
        }

        return false;
    }
    public static bool GetTouched()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Input.GetMouseButton(0))
            {
                return true;
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            // Any touch in any phase counts, so this stays true for the whole hold.
            if (Input.touchCount >= 1)
            {
                return true;
            }
        }

        return false;
    }

    public static bool GetTouchBegan()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Input.GetMouseButtonDown(0))
            {
                return true;
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount >= 1)
            {
                // Only the first touch is inspected, so a second finger landing while the first is
                // held is not a new press.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static Vector2 GetTouchEnded()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // The implicit conversion from the Vector3 mouse position drops its z.
                return Input.mousePosition;
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount >= 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    return Input.GetTouch(0).position;
                }
            }
        }

        // Vector2.zero also means no release this frame, so a release exactly at the bottom-left
        // screen corner reads the same as none.
        return Vector2.zero;
    }

    public static Vector2 GetTouchLocation()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (Input.GetMouseButton(0))
            {
                return Input.mousePosition;
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount >= 1)
            {
                return Input.GetTouch(0).position;
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Return horizontal input for PC builds, directional Keys/AD
    /// </summary>
    public static float GetKeyboardInput()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Returns a value from -1 to 1, as configured for the Horizontal axis in the Input
            // Manager.
            return Input.GetAxis("Horizontal");
        }
        return 0;
    }

    public static bool TouchingLayer(Vector2 touchPos, Camera camera, string layerName)
    {
        if (camera == null)
            return false;
        Ray ray = camera.ScreenPointToRay(touchPos);
        RaycastHit hit;
        // Builds a one-bit mask for the named layer: layer 8, for example, gives 1 << 8 = 256.
        // Only colliders on that layer within 1500 units can be hit.
        int layerMask = 1 << LayerMask.NameToLayer(layerName);
        if (Physics.Raycast(ray, out hit, 1500, layerMask))
        {
            Debug.DrawLine(ray.origin, hit.point);
            return true;
        }
        return false;
    }

    public static bool TouchingGameObject(Vector2 touchPos, Camera camera, GameObject gObject, 
                                          bool ignoreOtherColliders = false, float rayDistance = Mathf.Infinity, int ignoreLayer = -1)
    {
        if (camera == null)
            return false;
        Ray ray = camera.ScreenPointToRay(touchPos);
        RaycastHit hit;
        // The ray is tested against this object's own Collider alone, so anything in front cannot
        // block it; with no Collider, the result is false.
        if (ignoreOtherColliders)
        {
            Collider collider = gObject.GetComponent<Collider>();
            if (collider != null && collider.Raycast(ray, out hit, rayDistance))
            {
                Debug.DrawLine(ray.origin, hit.point);
                return true;
            }
        }
        else
        {
            // The mask covers every layer except ignoreLayer: for 8, 1 << 8 is 256 and its
            // complement clears only bit 8. With the default -1, C# masks the shift count, so bit
            // 31 is the one cleared.
            int layerMask = 1 << ignoreLayer;
            layerMask = ~layerMask;
            if (Physics.Raycast(ray, out hit, rayDistance, layerMask))
            {
                // Only the nearest hit is compared, and by its collider's own GameObject, so a
                // nearer object or a collider on a child of gObject gives false.
                if (hit.collider.gameObject == gObject)
                {
                    Debug.DrawLine(ray.origin, hit.point);
                    return true;
                }
            }
        }
       
        return false;
    }
}
