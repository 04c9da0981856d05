/*
 * Paints single black pixels onto an object's texture where a touch ray hits its collider.
 */
using UnityEngine;

public class TEST_PaintCube : MonoBehaviour
{
    private const float RaycastDistance = 1000f;
    public Camera       m_camera;
    public Collider     m_collider;

    private void Awake()
    {
        // Falls back to the main camera and this object's collider when none are assigned.
        if (m_camera    == null) m_camera    = Camera.main;
        if (m_collider  == null) m_collider  = GetComponent<Collider>();

        Renderer rend = GetComponent<Renderer>();

        if (rend != null)
        {
            // Replaces the main texture with a new 128×128 texture to paint on.
            rend.material.mainTexture = new Texture2D(128, 128);
        }
    }

    private void Update()
    {
        if (MPInput.GetTouched())
        {
            Vector3 touchPos = MPInput.GetTouchLocation();
            Ray     ray      = m_camera.ScreenPointToRay(touchPos);
            RaycastHit rayHit;

            if (m_collider.Raycast(ray, out rayHit, RaycastDistance))
            {
                // Unity fills textureCoord only for mesh colliders.
                PaintObject(rayHit.transform, rayHit.textureCoord);
            }
        }
    }

    void PaintObject(Transform gObj, Vector2 texCoord)
    {
        Renderer rend = gObj.GetComponent<Renderer>();
        Texture2D tex = rend.material.mainTexture as Texture2D;

        // Scales UVs to pixels: for example UV (0.5, 0.25) on a 128 texture becomes pixel (64,
        // 32).
        texCoord.x *= tex.width;
        texCoord.y *= tex.height;

        tex.SetPixel((int)texCoord.x, (int)texCoord.y, Color.black);

        // Apply uploads the changed pixel to the GPU so it becomes visible.
        tex.Apply();
    }
}
