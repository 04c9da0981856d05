// Replacement for the Colorx colour helper: interpolation through hue, saturation and brightness.
using UnityEngine;

public static class Colorx
{
    public static Color Slerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        ToHsb(a, out float h1, out float s1, out float v1);
        ToHsb(b, out float h2, out float s2, out float v2);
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
        Color c = FromHsb(h, s1 + (s2 - s1) * t, v1 + (v2 - v1) * t);
        c.a = a.a + (b.a - a.a) * t;
        return c;
    }

    private static void ToHsb(Color c, out float h, out float s, out float v)
    {
        float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
        float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
        float d = max - min;
        v = max;
        s = max > 0f ? d / max : 0f;
        h = 0f;
        if (d > 0f)
        {
            if (max == c.r)
            {
                h = (c.g - c.b) / d;
            }
            else if (max == c.g)
            {
                h = 2f + (c.b - c.r) / d;
            }
            else
            {
                h = 4f + (c.r - c.g) / d;
            }
            h /= 6f;
            if (h < 0f)
            {
                h += 1f;
            }
        }
    }

    private static Color FromHsb(float h, float s, float v)
    {
        float h6 = h * 6f;
        int sector = (int)Mathf.Floor(h6) % 6;
        float f = h6 - Mathf.Floor(h6);
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float u = v * (1f - s * (1f - f));
        switch (sector)
        {
            case 0: return new Color(v, u, p, 1f);
            case 1: return new Color(q, v, p, 1f);
            case 2: return new Color(p, v, u, 1f);
            case 3: return new Color(p, q, v, 1f);
            case 4: return new Color(u, p, v, 1f);
            default: return new Color(v, p, q, 1f);
        }
    }
}
