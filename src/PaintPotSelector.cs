/*
 * Paint pot picking. Each PaintPot tracks whether it is selected, grows when it is, and reads its
 * colour from its first child's mesh material. The selector checks every touch release against
 * each pot. For a hit pot, it moves the brush model onto that pot, raises PaintPotSelectedEvent
 * with the pot's colour and deselects every other pot.
 */
using UnityEngine;
using Pixelplacement;

public class PaintPot : MonoBehaviour
{
    private bool isSelected = false;

    public float selectedScale = 1.2f;
    public float defaultScale = 1.0f;

    public void SetSelected(bool selected, bool animate)
    {
        isSelected = selected;
        // A selected pot scales to selectedScale (1.2 by default), otherwise to defaultScale
        // (1.0).
        float scale = selected ? selectedScale : defaultScale;
        if (animate)
        {
            // Animated selections tween over 0.2 s; otherwise the scale is set at once.
            Tween.LocalScale(transform, new Vector3(scale, scale, scale), 0.2f, 0.0f, Tween.EaseInOut);
        }
        else
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public Color GetColour()
    {
        //Assume first child will be pot color
        var paintRenderer = transform.GetChild(0).GetComponent<MeshRenderer>();
        // Without a MeshRenderer on the first child, it logs a warning and falls back to white.
        if (paintRenderer != null)
        {
            return paintRenderer.material.color;
        }
        else
        {
            Debug.LogWarning("Could NOT GetPaintPotColour: " + gameObject.name);
        }

        return Color.white;
    }
}

public class PaintPotSelector : MonoBehaviour
{
    public PaintPot[] paintPots;
    public GameObject brushModel;
    public Camera viewCamera;

    public delegate void PaintPotSelectedDelegate(Color color);
    public event PaintPotSelectedDelegate PaintPotSelectedEvent;

    private DecorateTask decorateTask;

    void Update()
    {
        ProcessInput();
    }

    private void ProcessInput()
    {
        var touchEnd = MPInput.GetTouchEnded();
        // A zero vector is treated as no release this frame.
        if (touchEnd != Vector2.zero)
        {
            CheckSelectPaintPot(touchEnd);
        }
    }

    private void CheckSelectPaintPot(Vector2 touchPos)
    {
        for (int i = 0; i < paintPots.Length; i++)
        {
            PaintPot paintPot = paintPots[i];

            if (MPInput.TouchingGameObject(touchPos, viewCamera, paintPot.gameObject))
            {
                SetPotSelected(i, true);
                // The sound plays for every pot the release touches.
                AudioController.Play("performance_paint_select");
            }
        }
    }

    public void SetPotSelected(int index, bool animate)
    {
        PaintPot paintPot = paintPots[index];
        if (paintPot != null)
        {
            // The brush move and scale-up happen only for a pot not already selected. The event
            // still fires for a reselected pot, so listeners always get its colour.
            if (!paintPot.IsSelected())
            {
                brushModel.transform.parent = paintPot.transform;
                // The brush is parented to the pot, so this offset and scale are in the pot's
                // local space.
                brushModel.transform.localPosition = new Vector3(-0.01f, 0.3f, 0);
                brushModel.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                paintPot.SetSelected(true, animate);
            }

            if (PaintPotSelectedEvent != null)
            {
                PaintPotSelectedEvent(paintPot.GetColour());
            }
        }

        for (int i = 0; i < paintPots.Length; i++) //Loop to make sure all the other pots are unselected
        {
            PaintPot pp = paintPots[i];
            if (pp.IsSelected() && i != index)
            {
                pp.SetSelected(false, animate);
            }
        }
    }
}
