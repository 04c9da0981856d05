/*
 * Wheel that can be decorated with stickers and spun for pie throwing. On Start, its wood texture
 * is copied into a square render texture shown on the target renderer. While a sticker is
 * selected, the next touch release is raycast against the decorate collider, and the sticker is
 * stamped at the hit UV. The selection is then cleared whether or not the touch hit. The setup
 * methods switch between the decorate and pie-throw colliders and set whether FixedUpdate turns
 * the rigidbody.
 */
using UnityEngine;

public class DecorateWheel : MonoBehaviour
{
    public Camera touchCamera;
    public Texture2D baseWoodTexture;
    public Renderer targetRenderer;
    public Collider decorateCollider;
    public Collider pieThrowCollider;
    public Rigidbody2D wheelRigidbody;
    public Texture2D[] stickerTextures;
    public float rotationSpeed = 50;

    private Renderer m_renderer;
    private int m_renderSize;

    private RenderTexture m_renderTex;
    private Texture2D selectedStickerTexture;

    private bool m_rotateWheel;

    #region Monobehaviour Functions
    void Start()
    {
        // The canvas side is the wood texture's width, and UVs are scaled by this one size on both
        // axes.
        m_renderSize = baseWoodTexture.width;
        m_renderTex = new RenderTexture(m_renderSize, m_renderSize, 0);
        targetRenderer.material.mainTexture = m_renderTex;

        RenderTexture.active = m_renderTex;
        GL.Begin(GL.TRIANGLES);
        Graphics.Blit(baseWoodTexture, m_renderTex);
        GL.End();
    }
    #endregion

    public void SetupForDecorating()
    {
        decorateCollider.enabled = true;
        pieThrowCollider.enabled = false;

        SetRotate(false);
    }

    public void SetupForPieThrowing()
    {
        decorateCollider.enabled = false;
        pieThrowCollider.enabled = true;

        SetRotate(true);
    }

    public void Reset()
    {
        decorateCollider.enabled = false;
        pieThrowCollider.enabled = false;

        SetRotate(false);
        // Reset also zeroes the z rotation, turning the wheel back to its start angle.
        Vector3 euler = wheelRigidbody.transform.localEulerAngles;
        euler.z = 0.0f;
        wheelRigidbody.transform.localEulerAngles = euler;
    }

    public void SetRotate(bool rotate)
    {
        m_rotateWheel = rotate;
    }

    void Update()
    {
        //Determine if input extents the wheel collider
        var touchEnd = MPInput.GetTouchEnded();
        // A zero vector is treated as no release this frame.
        if (selectedStickerTexture != null && touchEnd != Vector2.zero)
        {
            //If they did then figure out where sticker should be applied and draw it on the wheel
            var touchPos = new Vector3(touchEnd.x, touchEnd.y, 0);
            Ray touchRay = touchCamera.ScreenPointToRay(touchPos);
            if (decorateCollider.Raycast(touchRay, out var hitInfo, Mathf.Infinity))
            {
                var pos = hitInfo.textureCoord;
                DrawTextureAtPosition(selectedStickerTexture, pos);
            }

            // Cleared even on a miss, so one sticker selection gives at most one stamp.
            SetSelectedSticker(null);
        }
    }

    void FixedUpdate()
    {
        if (m_rotateWheel)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step; at 50 degrees per second and a
            // 0.02 s step, the wheel turns 1 degree per step.
            var targetRot = wheelRigidbody.transform.localEulerAngles.z + rotationSpeed * Time.deltaTime;
            wheelRigidbody.MoveRotation(targetRot);
        }
    }

    public void SetSelectedSticker(Texture2D stickerTexture)
    {
        selectedStickerTexture = stickerTexture;
    }

    private void DrawTextureAtPosition(Texture texture, Vector2 pos)
    {
        RenderTexture.active = m_renderTex;
        m_renderTex.MarkRestoreExpected();
        GL.LoadPixelMatrix(0, m_renderTex.width, 0, m_renderTex.height);

        var touchPos = new Vector2(pos.x * m_renderSize, pos.y * m_renderSize);
        // A y of 1 with height -1 flips the sticker vertically as it is drawn.
        Rect source = new Rect(0, 1, 1, -1);

        // The sticker is drawn at its own pixel size, centred on the hit point.
        Rect destination = new Rect(0, 0, texture.width, texture.height);
        destination.x = touchPos.x - destination.width * 0.5f;
        destination.y = touchPos.y - destination.height * 0.5f;

        Graphics.DrawTexture(destination, texture, source, 0, 0, 0, 0, Color.white);
    }
}
