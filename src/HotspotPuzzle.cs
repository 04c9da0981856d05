/*
 * Runs one sail-patch puzzle in which the player drags lines between hotspots laid out in a ring.
 * A line may join two hotspots next to each other in the array, including the last and the first,
 * if they are not joined yet. Each line uses the next spline in userLineSplines, and a line that
 * ends on a hotspot carries on from there while the touch is still held. Once all splines are
 * used, the puzzle fades the lines and template, scales in the patch and tells the SailRepairTask.
 * Init must run before SetupPuzzle, and Update handles input only until the puzzle is complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

public class HotspotPuzzle : MonoBehaviour
{
    public Color                templateColour = Color.white;

    public Camera               uiCamera;

    public SailPatchHotspot[]   hotspots;

    public SailRepairUserLineSpline[]   userLineSplines;

    public Transform            dottedLineTransform;
    public Vector3              cameraPos;
    public Transform            sailPatchTransform;

    private SailRepairTask      repairTask;
    private Renderer            dottedLineRenderer;

    /// <summary>
    /// Used only to build the audio ID for the patch sound.
    /// </summary>
    private int                 puzzleIndex;
    /// <summary>
    /// Index of the next spline to draw with; it also counts the lines made so far.
    /// </summary>
    private int                 currentLineIndex;
    /// <summary>
    /// Hotspot the current line starts from, or -1 when no line is active.
    /// </summary>
    private int                 activeLineHotspotStartIndex;
    private bool                isComplete;

    public void Init(SailRepairTask task, int hotspotPuzzleIndex)
    {
        repairTask = task;
        puzzleIndex = hotspotPuzzleIndex;

        foreach(SailPatchHotspot hotspot in hotspots)
        {
            hotspot.Init(repairTask.taskCamera);
        }

        dottedLineRenderer = dottedLineTransform.GetComponent<Renderer>();
        isComplete = false;
    }
    
    public void SetupPuzzle()
    {
        ShowHotspots();
        ShowTemplate();

        foreach(SailPatchHotspot hotspot in hotspots)
        {
            hotspot.Reset();
        }

        foreach (SailRepairUserLineSpline userLineSpline in userLineSplines)
        {
            userLineSpline.Reset();
            userLineSpline.gameObject.SetActive(false);
        }

        currentLineIndex = 0;
        isComplete = false;
    }
    
    private void ShowHotspots(bool instant = false)
    {
        for (int i = 0; i < hotspots.Length; i++)
        {
            SailPatchHotspot hotspot = hotspots[i];
            hotspot.ShowHotspot(instant);
        }
    }

    public void HideHotspots(bool instant = false)
    {
        for (int i = 0; i < hotspots.Length; i++)
        {
            SailPatchHotspot hotspot = hotspots[i];
            hotspot.HideHotspot(instant);
        }
    }

    private void ShowTemplate(bool instant = false)
    {
        if (!instant)
        {
            // The fade tween and the instant path both change the dotted line renderer's material
            // colour.
            Tween.Color(dottedLineRenderer, templateColour, 0.75f, 0f);
        }
        else
        {
            dottedLineRenderer.material.color = templateColour;
        }
    }

    private void HideTemplate(bool instant = false)
    {
        Color c = templateColour;
        // Hiding keeps the template colour and only sets alpha to 0.
        c.a = 0f;
        if (!instant)
        {
            Tween.Color(dottedLineRenderer, c, 0.75f, 0f);
        }
        else
        {
            dottedLineRenderer.material.color = c;
        }
    }

    public void ShowPatch(bool instant = false)
    {
        // Grows the patch from the flat (1, 0, 0) scale set by HidePatch, overshooting slightly
        // with the EaseOutBack curve.
        Tween.LocalScale(sailPatchTransform, Vector3.one, 0.5f, 0f, Tween.EaseOutBack);

        // For example, puzzle index 2 builds "pirate_sail_fix_02".
        AudioController.Play("pirate_sail_fix_0" + puzzleIndex);
    }
    
    public void HidePatch()
    {
        sailPatchTransform.localScale = new Vector3(1f, 0f, 0f);
    }

    private void Update()
    {
        if (!isComplete)
        {
            ProcessInput();
        }
    }

    private void ProcessInput()
    {
        Vector2 touchPos = MPInput.GetTouchLocation();

        // stop drawing line
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            StopDrawingLine();
        }
        // start drawing line
        else if (MPInput.GetTouchBegan())
        {
            // -1 until a hotspot starts a line: a touch begun away from them draws nothing.
            activeLineHotspotStartIndex = -1;
            // There is no break, so if several hotspots are under the touch, the last one wins;
            // each match restarts the same spline and plays a click.
            for (int i = 0; i < hotspots.Length; i++)
            {
                SailPatchHotspot hotspot = hotspots[i];
                if (!hotspot.IsTouchingHotspot(touchPos) ||
                    hotspot.IsFullyConnected())
                {
                    continue;
                }

                StartDrawingLine(hotspots[i].transform.position);
                activeLineHotspotStartIndex = i;

                AudioController.Play("pirate_sail_node_click");
            }

        }
        // continue drawing line
        else if (MPInput.GetTouched())
        {
            // Update line based on touch pos
            Vector3 worldPos = uiCamera.ScreenToWorldPoint(touchPos);
            SetActiveLineEndPos(worldPos);

            // check if hotspot being touched
            for (int i = 0; i < hotspots.Length; i++)
            {
                // No active line, the start hotspot itself, and hotspots that may not be joined
                // are all skipped.
                if (activeLineHotspotStartIndex < 0 ||
                    i == activeLineHotspotStartIndex ||
                    !CanConnectToHotspot(activeLineHotspotStartIndex, i))
                {
                    continue;
                }

                if (hotspots[i].IsTouchingHotspot(touchPos))
                {
                    SnapUserLineSpline(i);

                    if (repairTask.handHelper != null &&
                        repairTask.handHelper.IsActive())
                    {
                        repairTask.HideHandHelper();
                    }
                }
            }
        }
    }

    private bool CanConnectToHotspot(int startIndex, int targetIndex)
    {
        // With 4 hotspots, 0 joins 1 since the difference is 1, and 0 joins 3 since the difference
        // of 3 equals Length - 1. 0 and 2 cannot join.
        if (Mathf.Abs(startIndex - targetIndex) == 1)
        {
            if (!hotspots[startIndex].IsConnectedToHotspot(hotspots[targetIndex]))
            {
                return true;
            }
        }
        else if (Mathf.Abs(startIndex - targetIndex) == (hotspots.Length - 1))
        {
            if (!hotspots[startIndex].IsConnectedToHotspot(hotspots[targetIndex]))
            {
                return true;
            }
        }

        return false;
    }

    private void StartDrawingLine(Vector2 pos)
    {
        SailRepairUserLineSpline spline = userLineSplines[currentLineIndex];
        // The spline stays hidden until DelaySplineActivation turns its renderer on two frames
        // later.
        spline.Reset();

        spline.lineRenderer.enabled = false;
        spline.gameObject.SetActive(true);
        
        spline.SetStartPos(pos);
        spline.SetEndPos(pos);

        // The coroutine is started by its name string, so renaming DelaySplineActivation breaks
        // this call.
        StartCoroutine("DelaySplineActivation", spline);
    }

    private IEnumerator DelaySplineActivation(SailRepairUserLineSpline spline)
    {
        // wait a couple of frames for the linerenderer to update,
        // or there will be a frame in which the spline is drawn in default position
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        spline.lineRenderer.enabled = true;
    }

    private void SetActiveLineEndPos(Vector2 pos)
    {
        SailRepairUserLineSpline spline = userLineSplines[currentLineIndex];
        spline.SetEndPos(pos);
    }

    private void SnapUserLineSpline(int hotspotIndex)
    {
        SailPatchHotspot startHotspot = hotspots[activeLineHotspotStartIndex];
        SailPatchHotspot endHotspot = hotspots[hotspotIndex];

        // Links are stored on both hotspots, so a check from either side sees the join.
        startHotspot.AddConnectedHotspot(endHotspot);
        endHotspot.AddConnectedHotspot(startHotspot);

        // if hotspot has connected to all other
        // possible hotspots, we hide it so player
        // can't drag from any hotspot
        if (startHotspot.IsFullyConnected())
        {
            startHotspot.HideHotspot();
        }
        if (endHotspot.IsFullyConnected())
        {
            endHotspot.HideHotspot();
        }

        // The finished line is pinned to the end hotspot's centre, not to the touch point.
        Vector2 endPos = endHotspot.transform.position;
        SetActiveLineEndPos(endPos);

        currentLineIndex++;

        // check if puzzle is complete
        if (currentLineIndex >= userLineSplines.Length)
        {
            PuzzleComplete();

            AudioController.Play("pirate_sail_node_final");
        }
        else
        {
            // make the spline at the new index ready for use
            userLineSplines[currentLineIndex].Reset();
            userLineSplines[currentLineIndex].gameObject.SetActive(false);

            // if the hotspot isn't fully connected to all other
            // potential hotspots, start dragging a spline
            activeLineHotspotStartIndex = -1;
            // Without lifting the touch, the next line starts from the reached hotspot unless it
            // has no free joins left; SetActiveLineEndPos now acts on the new spline.
            if (!endHotspot.IsFullyConnected())
            {
                StartDrawingLine(endPos);
                SetActiveLineEndPos(endPos);
                activeLineHotspotStartIndex = hotspotIndex;
            }

            AudioController.Play("pirate_sail_node_click");
        }
    }

    private void StopDrawingLine()
    {
        // Once every spline is used there is no unfinished line left to clear.
        if (currentLineIndex >= userLineSplines.Length)
        {
            return;
        }

        SailRepairUserLineSpline spline = userLineSplines[currentLineIndex];
        // Ending a touch drops only the unfinished line; lines already snapped moved
        // currentLineIndex past themselves and stay.
        spline.Reset();
        spline.gameObject.SetActive(false);
    }

    private void PuzzleComplete()
    {
        // Setting this first makes Update stop reading input from the next frame on.
        isComplete = true;

        foreach (SailRepairUserLineSpline userLineSpline in userLineSplines)
        {
            userLineSpline.FadeOut();
        }

        HideTemplate();
        ShowPatch();

        repairTask.PuzzleComplete();
    }
}
