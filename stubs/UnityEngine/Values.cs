// Stand-in for the Unity engine: vectors, colours, gradients and random numbers, as far as the game's scripts call them.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}

public struct Quaternion
{
}

public static class Mathf
{
    public static float Abs(float value) => Math.Abs(value);

    public static float Max(float a, float b) => Math.Max(a, b);

    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));

    static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp(value, 0, 1) * 255);
}

public struct GradientColorKey
{
    public Color color;
    public float time;
}

public struct GradientAlphaKey
{
    public float alpha;
    public float time;
}

// Blends linearly between its keys; with no keys it is white, as Unity's new Gradient is.
public class Gradient
{
    GradientColorKey[] colorKeys = new GradientColorKey[0];
    GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

    public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
    {
        this.colorKeys = colorKeys.OrderBy(k => k.time).ToArray();
        this.alphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
    }

    public Color Evaluate(float time)
    {
        float[] times = colorKeys.Select(k => k.time).ToArray();
        float Channel(Func<Color, float> channel) => Blend(times, colorKeys.Select(k => channel(k.color)).ToArray(), time);
        return new Color(Channel(c => c.r), Channel(c => c.g), Channel(c => c.b), Blend(alphaKeys.Select(k => k.time).ToArray(), alphaKeys.Select(k => k.alpha).ToArray(), time));
    }

    static float Blend(float[] times, float[] values, float time)
    {
        int next = Array.FindIndex(times, t => time <= t);
        return values.Length == 0 ? 1 : next == 0 ? values[0] : next < 0 ? values[values.Length - 1]
            : values[next - 1] + (values[next] - values[next - 1]) * (time - times[next - 1]) / (times[next] - times[next - 1]);
    }
}

public static class ColorUtility
{
    public static string ToHtmlStringRGB(Color color)
    {
        Color32 c = color;
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }

    // "#RRGGBB"
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
        color = default(Color);
        // Only the seven-character "#RRGGBB" form parses in this stub, while Unity's
        // TryParseHtmlString also accepts #RGB, #RGBA, #RRGGBBAA and colour names such as "red".
        if (htmlString.Length != 7 || htmlString[0] != '#' || !int.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, null, out int rgb))
        {
            return false;
        }
        color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        return true;
    }
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    // Both ends can come.
    public static float Range(float min, float max) => min + (max - min) * random.Next(1000001) / 1000000f;

    // The upper end never comes.
    public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;

    public static Color ColorHSV()
    {
        float hue = Range(0f, 1f), saturation = Range(0f, 1f), value = Range(0f, 1f);
        float Channel(int n) => value - value * saturation * Math.Max(0, Math.Min((n + hue * 6) % 6, Math.Min(4 - (n + hue * 6) % 6, 1)));
        return new Color(Channel(5), Channel(3), Channel(1));
    }
}
