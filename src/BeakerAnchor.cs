/*
 * Marks where one beaker belongs and flashes its outline while that beaker is held:
 * PlayFlashOutline loops the outline material's emission colour back and forth between two
 * colours, and StopFlashOutline halts the loop and restores the default colour.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class BeakerAnchor : MonoBehaviour
{
    public GameObject outline;
    public Renderer outlineRenderer;
    public Collider rayCollider;
    public bool set;
    public Color defaultColour;
    public Color flashColour;

    private TweenBase flashTween;

    private void Awake()
    {
        rayCollider = GetComponent<Collider>();
    }

    public void PlayFlashOutline()
    {
        flashTween = Tween.ShaderColor(outlineRenderer.material, "_EmissionColor", defaultColour, flashColour, 0.5f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);
    }

    public void StopFlashOutline()
    {
        // Calling stop before any flash has started does nothing.
        if (flashTween != null)
        {
            flashTween.Stop();
            outlineRenderer.material.SetColor("_EmissionColor", defaultColour);
        }
    }
}
