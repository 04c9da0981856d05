/*
 * Finger-painting task on a 1024×1024 render texture that starts as a randomly chosen base texture
 * and is shown on the target renderer. Touches are raycast against the stage collider, and a
 * tinted brush texture is stamped at the hit UV. The brush colour comes from the paint pot
 * selector's event. While a touch is held, each new point is joined to the previous one by evenly
 * spaced extra stamps, so fast swipes leave no gaps. Enable and Disable show or hide the pot
 * selector and drive the performance screen's stage-wheel popup.
 */
using System;
using UnityEngine;
using Pixelplacement;

public class DecorateTask : Task
{
    public PaintPotSelector paintPotSelector;
    public Collider stageCollider;
    public Texture2D brushTexture;
    public Texture2D[] basePaintTextures;
    public Renderer targetRenderer;
    public GameObject spinningWheel;

    public Color brushColour = Color.white;
    public float brushSize = 32;

    /// <summary>
    /// Canvas owned by this task; every stamp accumulates in it.
    /// </summary>
    private RenderTexture m_renderTex;
    private Vector2 m_renderSize;

    /// <summary>
    /// (-1,-1) means there is no previous point, and no UV hit can produce it, so gap filling is
    /// skipped.
    /// </summary>
    private Vector2 m_previousDrawPos = new Vector2(-1,-1);

    /// <summary>
    /// Largest UV gap between fill stamps; on the 1024-pixel canvas that is about 12.8 pixels.
    /// </summary>
    private const float BrushDrawSeparation = 0.0125f;

    #region Monobehaviour Functions
    protected override void Awake()
    {
        base.Awake();

        // Subscribed here, so the brush colour follows every pot selection, including the one
        // Enable makes.
        paintPotSelector.PaintPotSelectedEvent += SetColour;

        //Setup starting paint
        Texture2D renderBG = basePaintTextures[UnityEngine.Random.Range(0, basePaintTextures.Length)];
        m_renderSize = new Vector2(1024, 1024);
        m_renderTex = new RenderTexture((int)m_renderSize.x, (int)m_renderSize.y, 0);
        targetRenderer.material.mainTexture = m_renderTex;

        // The canvas must be the active target before Clear fills it white and Blit copies the
        // base texture over it.
        RenderTexture.active = m_renderTex;
        GL.Begin(GL.TRIANGLES);
        GL.Clear(true, true, Color.white);
        Graphics.Blit(renderBG, m_renderTex);
        GL.End();
    }

    public override void Enable()
    {
        base.Enable();
        
        showCompleteButton = true;
        paintPotSelector.gameObject.SetActive(true);
        // Preselects pot 1 without animation; the selector's event then sets brushColour to that
        // pot's colour.
        paintPotSelector.SetPotSelected(1, false);

        // parentGame must be a PerformanceScreen, or this cast throws.
        var performanceScreen = (PerformanceScreen)parentGame;
        performanceScreen.HideStageWheelPopup();
    }

    public override void Disable()
    {
        base.Disable();

        paintPotSelector.gameObject.SetActive(false);

        // The popup replays only when the parent game reports a payoff is available.
        if (parentGame.IsPayoffAvailable())
        {
            var performanceScreen = (PerformanceScreen)parentGame;
            performanceScreen.PlayStageWheelPopupAnimation(true);
        }
    }

    protected override void Update()
    {
        base.Update();
        ProcessInput();
    }
    #endregion

    private void ProcessInput()
    {
        var touchPos = MPInput.GetTouchLocation();
        // A new touch stamps once without joining; the same frame's held-touch pass then has zero
        // distance and adds nothing.
        if (MPInput.GetTouchBegan())
        {
            CheckDrawPaintAtTouchPos(touchPos, false);
        }
        else if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            // Forgets the stroke's last point once the finger lifts, so the next stroke never
            // joins to it.
            m_previousDrawPos = new Vector2(-1,-1);
        }

        if (MPInput.GetTouched())
        {
            CheckDrawPaintAtTouchPos(touchPos, true);
        }
    }

    private void CheckDrawPaintAtTouchPos(Vector2 touchPos, bool fillGaps)
    {
        Ray touchRay = taskCamera.ScreenPointToRay(touchPos);
        // Unity fills RaycastHit.textureCoord only for MeshCollider hits.
        if (stageCollider.Raycast(touchRay, out var hitInfo, Mathf.Infinity))
        {
            var pos = hitInfo.textureCoord;
            DrawPaintAtPosition(pos);

            if(fillGaps && m_previousDrawPos != new Vector2(-1,-1))
            {
                DrawPaintBetweenPositions(m_previousDrawPos, pos);
            }

            m_previousDrawPos = pos;

            // The first stroke that lands on the stage hides the hand hint.
            if(handHelper.IsActive())
            {
                handHelper.Hide(false);
            }
        }
    }

    public void SetColour(Color colour)
    {
        brushColour = colour;        
    }

    private void DrawPaintAtPosition(Vector3 pos)
    {
        RenderTexture.active = m_renderTex;
        // Tells Unity the texture is drawn onto without being cleared first, so earlier stamps are
        // kept.
        m_renderTex.MarkRestoreExpected();
        // Rects below are in canvas pixels, with the origin at the bottom left.
        GL.LoadPixelMatrix(0, m_renderTex.width, 0, m_renderTex.height);

        // UV (0.5, 0.25) maps to pixel (512, 256).
        var touchPos = new Vector2(pos.x * m_renderSize.x, pos.y * m_renderSize.y);
        Rect source = new Rect(0, 0, 1, 1);

        Rect destination = new Rect(0, 0, brushSize, brushSize);
        // Centres the brush square on the touch: with brushSize 32 at (512, 256), the rect spans x
        // 496 to 528 and y 240 to 272.
        destination.x = touchPos.x - destination.width * 0.5f;
        destination.y = touchPos.y - destination.height * 0.5f;

        Graphics.DrawTexture(destination, brushTexture, source, 0, 0, 0, 0, brushColour);
    }

    private void DrawPaintBetweenPositions(Vector2 posA, Vector2 posB)
    {
        var distance = Vector2.Distance(posA, posB);
        if (distance > BrushDrawSeparation)
        {
            // Distance 0.05 gives ceil(0.05 / 0.0125) = 4 stamps at quarter steps, with i = 1 to 4
            // ending on posB. posA was already stamped on an earlier frame, and gaps of 0.0125 or
            // less get no extra stamps.
            var numDrawsPerVector = Mathf.CeilToInt(distance / BrushDrawSeparation);
            var vectorToPos = (posB - posA) / numDrawsPerVector;
            for (int i = 1; i <= numDrawsPerVector; i++)
            {
                DrawPaintAtPosition(posA + vectorToPos * i);
            }
        }
    }

    public override void End()
    {
        // The sting starts before base.End runs.
        AudioController.Play("music_big_sting");
        base.End();
    }
}
