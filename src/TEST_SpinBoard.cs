/*
 * Test board that accepts dragged props and can spin. A prop handed over by SetProp follows the
 * touch at a fixed depth, through its Rigidbody2D when it has one. On release it becomes a child
 * of the board if it is within radius, otherwise it is destroyed. FixedUpdate turns the board
 * while rotation is on. Start builds a render texture from the wood texture for the board's
 * material, DrawPaintAtPosition stamps a tinted brush onto it, and OnDestroy releases it.
 */
using UnityEngine;

public class TEST_SpinBoard : MonoBehaviour
{
    public Camera touchCamera;
    private Rigidbody2D m_rigid2d;

    public Renderer targetRenderer;
    public Rigidbody2D targetRigidbody2d;
    public Collider targetCollider;

    private Collider m_collider;
    private Renderer m_renderer;
    public Texture2D baseWoodTexture;
    public Texture2D brushTexture;
    public Color brushColour;
    private RenderTexture m_renderTex;

    private bool m_rotateWheel = false;

    private Rigidbody2D currentRigid2d;
    private Transform currentProp;
    public float propOffset = 0.1f;
    public float radius = 0.75f;

    public float rotationSpeed = 100f;
    public float rotationSineScalar = 0.25f;
    public int renderSize = 256;
    public float brushSize = 24f;

    const float MaxRaycastDistance = 1000f;

    enum BrushColour { Red, Blue, Green, Yellow };

    void Start()
    {
        m_rigid2d = targetRigidbody2d;
        m_renderer = targetRenderer;
        m_collider = targetCollider;

        SetColour(Color.red);
        // The inspector value is overwritten: the render texture is square and sized to the wood
        // texture's width.
        renderSize = baseWoodTexture.width;

        m_renderTex = new RenderTexture(renderSize, renderSize, 0);
        targetRenderer.material.mainTexture = m_renderTex;

        RenderTexture.active = m_renderTex;
        GL.Begin(GL.TRIANGLES);

        // Copies the wood into the render texture once, so painting later builds on top of it.
        Graphics.Blit(baseWoodTexture, m_renderTex);

        GL.End();
    }

    void OnDestroy()
    {
        // The render texture is created in code, so it is destroyed here along with the board.
        Destroy(m_renderTex);
    }

    void Update()
    {
        if (currentProp != null)
        {
            if (MPInput.GetTouched())
            {
                Vector3 touch = MPInput.GetTouchLocation();
                // z is the z distance from camera to board minus propOffset, which
                // ScreenToWorldPoint uses as the depth in front of the camera.
                touch.z = transform.position.z - touchCamera.transform.position.z - propOffset;

                Vector3 propPosition = touchCamera.ScreenToWorldPoint(touch);
                if (currentRigid2d != null)
                {
                    // MovePosition takes a Vector2, so the z of propPosition is dropped for
                    // physics-driven props.
                    currentRigid2d.MovePosition(propPosition);
                }
                else
                {
                    currentProp.position = propPosition;
                }
            }

            if (MPInput.GetTouchEnded() != Vector2.zero)
            {
                // The 3D squared distance is compared with radius squared: with radius 0.75, a
                // prop within 0.5625 squared is kept on the board.
                if ((currentProp.position - transform.position).sqrMagnitude <= (radius * radius))
                {
                    currentProp.SetParent(transform);
                    currentProp = null;
                }
                else
                {
                    RemoveProp();
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (m_rotateWheel)
        {
            // In FixedUpdate, Time.deltaTime is the fixed step, so the board turns rotationSpeed
            // degrees per second, which is 100 by default.
            m_rigid2d.MoveRotation(transform.eulerAngles.z + (rotationSpeed * Time.deltaTime));
        }
    }

    public void SetRotate(bool rotate)
    {
        m_rotateWheel = rotate;
    }

    public void SetProp(Transform prop)
    {
        // Handing over a new prop while one is held destroys the old one.
        if (currentProp)
        {
            RemoveProp();
        }

        currentProp = prop;
        // Null when the prop has no Rigidbody2D, in which case Update sets its transform directly.
        currentRigid2d = prop.GetComponent<Rigidbody2D>();
    }

    public bool IsPropSet()
    {
        return (currentProp != null);
    }

    private void RemoveProp()
    {
        Destroy(currentProp.gameObject);
        currentProp = null;
        currentRigid2d = null;
    }

    public void SetColour(Color colour)
    {
        brushColour = colour;
    }

    public void SetColour(int index)
    {
        // The index isn't range-checked: 0 to 3 map to red, blue, green and yellow, and any other
        // value leaves the colour unchanged.
        BrushColour type = (BrushColour)index;
        switch (type)
        {
            case BrushColour.Red:
                brushColour = Color.red;
                break;
            case BrushColour.Blue:
                brushColour = Color.blue;
                break;
            case BrushColour.Green:
                brushColour = Color.green;
                break;
            case BrushColour.Yellow:
                brushColour = Color.yellow;
                break;
        }
    }

    private void DrawPaintAtPosition(Vector3 pos)
    {
        RenderTexture.active = m_renderTex;
        // Tells Unity that keeping the texture's previous contents is intended, since each stamp
        // accumulates on top of earlier paint.
        m_renderTex.MarkRestoreExpected();

        GL.LoadPixelMatrix(0, m_renderTex.width, 0, m_renderTex.height);

        // pos is in 0–1 texture space and is scaled to pixels: (0.5, 0.5) at size 256 gives (128,
        // 128).
        Vector2 coord = new Vector2(pos.x * renderSize, pos.y * renderSize);

        Rect tex = new Rect(0, 0, 1, 1);
        Rect mask = new Rect(0, 0, brushSize, brushSize);
        mask.x = coord.x - mask.width * 0.5f;
        // Centres the brush square on the point: with brushSize 24, it covers 116 to 140 on each
        // axis in the pixel space set by LoadPixelMatrix.
        mask.y = coord.y - mask.height * 0.5f;

        Graphics.DrawTexture(mask, brushTexture, tex, 0, 0, 0, 0, brushColour);
    }
}
