/*
 * Drives one red hotspot marker on a sail patch: it fades its Image in or out with Pixelplacement
 * tweens and keeps a list of other hotspots it has been linked to. Init must run before any show
 * or hide call, since those use the cached Image.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

public class SailPatchHotspot : MonoBehaviour
{
    Image hotspotImage;

    Camera viewCamera;

    List<SailPatchHotspot> connectedHotspots = new List<SailPatchHotspot>();

    public void Init(Camera camera)
    {
        viewCamera = camera;
        // The Image is looked up only on the first Init; later calls reuse it but still clear the
        // links.
        if(hotspotImage == null)
        {
            hotspotImage = GetComponent<Image>();
        }
        connectedHotspots.Clear();
    }

    public void ShowHotspot(bool instant = false)
    {
        if(instant)
        {
            hotspotImage.color = Color.red;
        }
        else
        {
            // Starts fully transparent so the tween fades red in over 0.75 seconds.
            hotspotImage.color = new Color(1f, 0f, 0f, 0f);
            Tween.Color(hotspotImage, Color.red, 0.75f, 0f, Tween.EaseLinear);
        }
    }

    public void HideHotspot(bool instant = false)
    {
        // Keeps the current RGB and drops only alpha, so the fade-out does not change hue.
        Color colour = hotspotImage.color;
        colour.a = 0f;
        if(instant)
        {
            hotspotImage.color = colour;
        }
        else
        {
            Tween.Color(hotspotImage, colour, 0.75f, 0f, Tween.EaseLinear);
        }
    }

    public void AddConnectedHotspot(SailPatchHotspot hotspot)
    {
        connectedHotspots.Add(hotspot);
    }

    public bool IsConnectedToHotspot(SailPatchHotspot hotspot)
    {
        return connectedHotspots.Contains(hotspot);
    }

    public bool IsFullyConnected()
    {
        return (connectedHotspots.Count >= 2);
    }

    public bool IsTouchingHotspot(Vector2 screenPoint)
    {
        return MPUtilities.IsPointerOverUIGameObject(gameObject);
    }

    public void Reset()
    {
        connectedHotspots.Clear();
    }
}
