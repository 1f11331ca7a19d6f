using System;
using UnityEngine;

public static class HSVColor
{
    /// <summary>
    /// Hue in degrees from 0 to 360; saturation, value and alpha from 0 to 1.
    /// </summary>
    public static Color ColorFromHSV(float h, float s, float v, float a)
    {
        // Each channel is v, lowered by v * s over the part of the hue circle away from it.
        float Channel(float n)
        {
            float k = (n + h / 60f) % 6f;
            return v - v * s * Math.Max(0f, Math.Min(k, Math.Min(4f - k, 1f)));
        }
        return new Color(Channel(5f), Channel(3f), Channel(1f), a);
    }
}
