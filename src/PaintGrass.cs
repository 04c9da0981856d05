/*
 * Paints a mask texture where the mower passes and steers the mower by touch. Touches that hit
 * this object's collider set the mower's target and start it driving; releasing stops driving.
 * Each MoveEvent is turned into local coordinates and stamped into a render texture that the
 * material samples as _Mask.
 */
using UnityEngine;

public class PaintGrass : MonoBehaviour
{
    private const float RaycastDistance = 1000f;

    public LawnMower    mower;
    public Renderer     paintRenderer;
    public Camera       paintCamera;
    public Vector2      dimensions;
    public Texture2D    baseTexture;
    public Texture2D    brushTexture;
    public int          renderSize = 256;
    public float        brushSize  = 12f;

    private Collider       m_collider;
    private RenderTexture  m_renderTex;

    private void Awake()
    {
        m_collider  = GetComponent<Collider>();
        // Square render texture with no depth buffer, used as the paint target.
        m_renderTex = new RenderTexture(renderSize, renderSize, 0);

        paintRenderer.material.SetTexture("_Mask", m_renderTex);

        RenderTexture.active = m_renderTex;
        GL.Begin(GL.TRIANGLES);
        // Seeds the mask with the base texture before any painting.
        Graphics.Blit(baseTexture, m_renderTex);
        GL.End();


        // Unsubscribed in OnDestroy along with freeing the render texture.
        mower.MoveEvent +=  MowerMoved;
    }

    private void OnEnable()
    {
        // _FlattenFront is set to -2 while enabled and back to 0 when disabled, together with the
        // collider.
        paintRenderer.material.SetFloat("_FlattenFront", -2f);
        m_collider.enabled = true;
    }

    private void OnDisable()
    {
        paintRenderer.material.SetFloat("_FlattenFront", 0f);
        m_collider.enabled = false;
    }

    private void OnDestroy()
    {
        mower.MoveEvent -= MowerMoved;
        Destroy(m_renderTex);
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

        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            mower.isDriving = false;
        }
    }

    void MowerMoved(Vector3 pos)
    {
        float yaw = mower.transform.localEulerAngles.y;

        var direction = new Vector3(Mathf.Cos(yaw * Mathf.Deg2Rad), 0, -Mathf.Sin(yaw * Mathf.Deg2Rad));
        // Moves the paint point ahead of the mower along its heading by mowerToHappoOffsetX.
        direction = direction * mower.mowerToHappoOffsetX;

        var localPos = transform.InverseTransformPoint(pos + direction);

        DrawPaintAtPosition(localPos);
    }

    void DrawPaintAtPosition(Vector3 pos)
    {
        RenderTexture.active = m_renderTex;
        m_renderTex.MarkRestoreExpected();

        // Pixel coordinates with y = 0 at the top, which matches the flipped y below.
        GL.LoadPixelMatrix(0, m_renderTex.width, m_renderTex.height, 0);

        // Maps local x and y to pixels, with the origin at the centre: with dimensions 10×10 and a
        // 256 texture the scale is 25.6, local (0,0) becomes (128,128) and local x = -5 becomes 0.
        float xScale = (m_renderTex.width)  / dimensions.x;
        float yScale = (m_renderTex.height) / dimensions.y;

        Vector2 textureCoord = new Vector2( (pos.x +  dimensions.x * 0.5f) * xScale,
                                            (dimensions.y * 0.5f - pos.y) * yScale );

        Rect srcRect  = new Rect(0f, 0f, 1f, 1f);
        Rect destRect = new Rect(0f, 0f, brushSize, brushSize);

        // Centres a brushSize-pixel square on the point.
        destRect.x = textureCoord.x - destRect.width  * 0.5f;
        destRect.y = textureCoord.y - destRect.height * 0.5f;

        // The brush is drawn tinted black.
        Graphics.DrawTexture(destRect, brushTexture, srcRect, 0, 0, 0, 0, Color.black);
    }
}
