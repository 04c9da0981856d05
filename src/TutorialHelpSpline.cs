/*
 * Animates a tutorial guide built from a Spline and a LineRenderer: start and end nodes and
 * tangents placed from outside, a scrolling texture, a bobbing end arrow, alpha fades, and a hand
 * helper that travels the spline. The hand runs a self-repeating cycle: ShowHandHelper tweens it
 * along, HandHelperReachedEndOfPath schedules HideAndResetHand, and that schedules ShowHandHelper
 * again. HideHandHelper breaks the cycle by stopping the tween and cancelling both pending
 * Invokes.
 */
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;

public class TutorialHelpSpline : MonoBehaviour
{
    public Spline spline;
    public LineRenderer lineRenderer;

    public Transform startNode;
    public Transform startNodeOutTangent;

    public Transform endNode;
    public Transform endNodeInTangent;

    public SpriteRenderer endArrow;
    /// <summary>
    /// Captured in Awake so each movement animation restarts from the arrow's original local
    /// position, not from wherever the last ping-pong left it.
    /// </summary>
    private Vector3 endArrowStartPos;

    // In order to animate the end node, while keeping the hand helper local
    // relative to the end node, we involve multiple tweens
    private TweenBase endNodeMovementTween;
    private TweenBase textureOffsetTween;
    private TweenBase fadeTween;
    private TweenBase fadeArrowTween;
    private TweenBase handHelperTween;

    public HappoHandHelper handHelper;

    /// <summary>
    /// True during the gap between HideAndResetHand hiding the hand and ShowHandHelper showing it
    /// again, so IsHandHelperActive still reports the cycle as running.
    /// </summary>
    private bool resetting;

    void Awake()
    {
        endArrowStartPos = endArrow.transform.localPosition;
    }

    public void AlignTangentHeights()
    {
        Vector3 startNodeOutTangentPos = startNodeOutTangent.transform.position;
        // Copies the end in-tangent's world height onto the start out-tangent, so calling this
        // after UpdateEndNodeInTangentPosY levels both tangents at the new height.
        startNodeOutTangentPos.y = endNodeInTangent.transform.position.y;
        startNodeOutTangent.transform.position = startNodeOutTangentPos;
    }

    public void UpdateEndNodeInTangentPosY(float happoOffsetX, float minHeight, float maxHeight, float minHappoDistanceX, float maxHappoDistanceX)
    {
        // Only the horizontal distance counts, capped at maxHappoDistanceX. Distances below
        // minHappoDistanceX aren't raised, and maxHappoDistanceX must differ from
        // minHappoDistanceX or the division below is by zero.
        float targetPosX = Mathf.Abs(happoOffsetX);
        if (targetPosX > maxHappoDistanceX)
        {
            targetPosX = maxHappoDistanceX;
        }

        // Start with the offset, then divide it by the length of the range
        float posY = (targetPosX - minHappoDistanceX) * (maxHeight - minHeight) / (maxHappoDistanceX - minHappoDistanceX);

        // Add the minimum distance to get the left end point of the range
        posY = (posY + minHeight);

        // Re-clamp to the left minimum, since offset calculation may give us below the range
        if (posY < startNode.position.y)
        {
            // The floor is the start node's height, not minHeight. For example, heights 1 to 3
            // over distances 0 to 4 with an offset of -2 give (2 - 0) * 2 / 4 + 1 = 2, which is
            // kept unless the start node sits higher.
            posY = startNode.position.y;
        }

        Vector3 endNodeInTangentPos = endNodeInTangent.transform.position;
        endNodeInTangentPos.y = posY;
        endNodeInTangent.transform.position = endNodeInTangentPos;
    }

    public void SetStartNodePosition(Vector2 pos)
    {
        Vector3 startPos = startNode.transform.position;
        startPos.x = pos.x;
        startPos.y = pos.y;
        startNode.transform.position = startPos;
    }

    public void SetEndNodePosition(Vector2 pos)
    {
        Vector3 endPos = endNode.transform.position;
        endPos.x = pos.x;
        endPos.y = pos.y;
        endNode.transform.position = endPos;
    }

    public void StartEndNodeMovementAnimation(Vector3 offset)
    {
        StopEndNodeMovementAnimation();

        // Resetting before the target is computed stops offsets from piling up across repeated
        // calls.
        endArrow.transform.localPosition = endArrowStartPos;

        Vector3 endPos = endArrow.transform.localPosition;
        endPos += offset;
        // Moves the arrow, not the end node, back and forth in 0.75-second legs until stopped.
        endNodeMovementTween = Tween.LocalPosition(endArrow.transform, endPos, 0.75f, 0.0f, Tween.EaseInOut, Tween.LoopType.PingPong, null, null, true);
    }

    public void StopEndNodeMovementAnimation()
    {
        if (endNodeMovementTween != null)
        {
            endNodeMovementTween.Stop();
        }
    }

    public void StartSplineCurveTextureScrolling()
    {
        StopSplineCurveTextureScrolling();

        // The offset runs from 0 to 1 every half second and loops, scrolling the line's texture
        // horizontally.
        textureOffsetTween = Tween.Value(0.0f, 1.0f, SetSplineCurveTextureOffset, 0.5f, 0.0f, null, Tween.LoopType.Loop, null, null, true);
    }

    public void StopSplineCurveTextureScrolling()
    {
        if (textureOffsetTween != null)
        {
            textureOffsetTween.Stop();
        }
    }

    private void SetSplineCurveTextureOffset(float value)
    {
        if (lineRenderer.material != null)
        {
            lineRenderer.material.SetTextureOffset("_MainTex", new Vector2(value, 0.0f));
        }
    }

    public void FadeIn()
    {
        if (fadeTween != null)
        {
            fadeTween.Stop();
        }

        if (fadeArrowTween != null)
        {
            fadeArrowTween.Stop();
        }

        // Both fades keep the current RGB and change only alpha, so any tint set on the material
        // or arrow beforehand survives the fade.
        Color targetCol = lineRenderer.material.color;
        targetCol.a = 1.0f;
        fadeTween = Tween.Color(lineRenderer.material, targetCol, 0.25f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);

        Color targetArrowCol = endArrow.color;
        targetArrowCol.a = 1.0f;
        fadeArrowTween = Tween.Color(endArrow, targetArrowCol, 0.25f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
    }

    public void FadeOut()
    {
        if (fadeTween != null)
        {
            fadeTween.Stop();
        }

        if (fadeArrowTween != null)
        {
            fadeArrowTween.Stop();
        }

        Color targetCol = lineRenderer.material.color;
        targetCol.a = 0.0f;
        fadeTween = Tween.Color(lineRenderer.material, targetCol, 0.1f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);

        Color targetArrowCol = endArrow.color;
        targetArrowCol.a = 0.0f;
        fadeArrowTween = Tween.Color(endArrow, targetArrowCol, 0.1f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);

        // Hide the hand helper at the same time as the curve
        HideHandHelper();
    }

    public void SetVisible(bool visible)
    {
        Color targetCol = lineRenderer.material.color;
        targetCol.a = visible ? 1.0f : 0.0f;
        // Sets alpha at once. Fade tweens aren't stopped here, so one that is still running keeps
        // changing it.
        lineRenderer.material.SetColor("_Color", targetCol);

        Color targetArrowCol = endArrow.color;
        targetArrowCol.a = visible ? 1.0f : 0.0f;
        endArrow.color = targetArrowCol;
    }

    public bool IsHandHelperActive()
    {
        return handHelper.IsActive() || (!handHelper.IsActive() && resetting);
    }

    public void ShowHandHelper()
    {
        if (handHelperTween != null)
        {
            handHelperTween.Stop();
        }

        // The ratio runs from 1 down to 0 over 2.5 seconds after a 1-second delay. Placing the
        // hand at ratio 1 now keeps it from showing at a stale spot during that delay.
        handHelperTween = Tween.Value(1.0f, 0.0f, UpdateHandHelperPosition, 2.5f, 1.0f, Tween.EaseLinear, Tween.LoopType.None, null, HandHelperReachedEndOfPath, true);
        UpdateHandHelperPosition(1.0f);

        if (handHelper != null)
        {
            handHelper.Show(false);
            handHelper.GrabStart();
        }
        resetting = false;

        // Cancelling the pending calls lets a direct call restart the cycle without an earlier
        // scheduled ShowHandHelper firing later.
        CancelInvoke("HideAndResetHand");
        CancelInvoke("ShowHandHelper");
    }

    public void HideHandHelper()
    {
        if (handHelperTween != null)
        {
            handHelperTween.Stop();
        }

        if (handHelper != null)
        {
            if (handHelper.IsActive())
            {
                handHelper.Hide(false);
            }
            else
            {
                handHelper.Hide(true);
            }
        }

        resetting = false;
        CancelInvoke("HideAndResetHand");
        CancelInvoke("ShowHandHelper");
    }

    private void UpdateHandHelperPosition(float ratio)
    {
        handHelper.transform.position = spline.GetPosition(ratio) + new Vector3(0.0f, 0.0f, -0.35f);
    }

    private void HandHelperReachedEndOfPath()
    {
        handHelper.GrabEnd();

        // Waits 1 second after GrabEnd. Then HideAndResetHand hides the hand, and 2 seconds later
        // ShowHandHelper starts the next pass.
        Invoke("HideAndResetHand", 1.0f);
    }

    private void HideAndResetHand()
    {
        handHelper.Hide();
        resetting = true;
        Invoke("ShowHandHelper", 2.0f);
    }
}
