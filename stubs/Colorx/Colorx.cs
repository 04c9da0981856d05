// Replacement for the Colorx colour helper: interpolation through hue, saturation and brightness.
using UnityEngine;

public static class Colorx
{
    public static Color Slerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        Color.RGBToHSV(a, out float h1, out float s1, out float v1);
        Color.RGBToHSV(b, out float h2, out float s2, out float v2);
        // A grey has no hue of its own, so it takes the other colour's hue.
        if (s1 <= 0f || v1 <= 0f)
        {
            h1 = h2;
        }
        else if (s2 <= 0f || v2 <= 0f)
        {
            h2 = h1;
        }
        float dh = h2 - h1;
        if (dh > 0.5f)
        {
            dh -= 1f;
        }
        else if (dh < -0.5f)
        {
            dh += 1f;
        }
        float h = h1 + dh * t;
        h -= Mathf.Floor(h);
        Color c = Color.HSVToRGB(h, s1 + (s2 - s1) * t, v1 + (v2 - v1) * t);
        c.a = a.a + (b.a - a.a) * t;
        return c;
    }
}
