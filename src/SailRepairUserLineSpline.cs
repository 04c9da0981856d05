/*
 * Positions and fades a LineRenderer that draws the user's stitch line between this transform and
 * endAnchor.
 */
using Pixelplacement;
using UnityEngine;

public class SailRepairUserLineSpline : MonoBehaviour
{
    public Transform endAnchor;
    public LineRenderer lineRenderer;
    public float posZ = -5f;

    public void SetStartPos(Vector2 pos)
    {
        // Takes a world-space 2D point, then replaces only the local z with posZ, so the start
        // sits at a fixed depth in its parent.
        transform.position = pos;
        Vector3 localPos = transform.localPosition;
        localPos.z = posZ;
        transform.localPosition = localPos;
    }

    public void SetEndPos(Vector2 pos)
    {
        // The end anchor gets a local z of 0, so it lies at its parent's depth while the start
        // uses posZ.
        endAnchor.transform.position = pos;
        Vector3 localPos = endAnchor.transform.localPosition;
        localPos.z = 0f;
        endAnchor.transform.localPosition = localPos;
    }

    public void FadeIn(bool instant = false)
    {
        Color colour = lineRenderer.material.color;
        colour.a = 1f;
        if(instant)
        {
            lineRenderer.material.color = colour;
        }
        else
        {
            Tween.Color(lineRenderer.material, colour, 0.75f, 0f, Tween.EaseLinear);
        }
    }

    public void FadeOut(bool instant = false)
    {
        Color colour = lineRenderer.material.color;
        colour.a = 0f;
        if(instant)
        {
            lineRenderer.material.color = colour;
        }
        else
        {
            Tween.Color(lineRenderer.material, colour, 0.75f, 0f, Tween.EaseLinear);
        }
    }

    public void Reset()
    {
        // Restores full opacity at once and puts both ends at the world origin before their z
        // values are reapplied.
        Color colour = lineRenderer.material.color;
        colour.a = 1f;
        lineRenderer.material.color = colour;

        SetStartPos(Vector2.zero);
        SetEndPos(Vector2.zero);
    }
}
