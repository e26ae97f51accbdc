// Stand-in for Unity's UnityEngine value types and attributes: Color, Color32, Vector2, Vector3, Rect, Header, CreateAssetMenu, SerializeField.
using System;

namespace UnityEngine;

[Serializable]
public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b) : this(r, g, b, 1f)
    {
    }

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color red => new Color(1f, 0f, 0f);
    public static Color green => new Color(0f, 1f, 0f);
    public static Color white => new Color(1f, 1f, 1f);
    public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);

    /// <summary>
    /// Each channel must match exactly; Unity's Color equality is approximate, so very close colors
    /// count as equal there.
    /// </summary>
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object other) => other is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
}

[Serializable]
public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    static byte Byte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
}

[Serializable]
public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
}

[Serializable]
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 operator +(Vector3 p, Vector3 q) => new Vector3(p.x + q.x, p.y + q.y, p.z + q.z);
    public static Vector3 operator -(Vector3 p, Vector3 q) => new Vector3(p.x - q.x, p.y - q.y, p.z - q.z);
    public static Vector3 operator *(Vector3 p, float k) => new Vector3(p.x * k, p.y * k, p.z * k);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    /// <summary>
    /// Exact per-component comparison; Unity's Vector3 equality treats vectors whose difference is
    /// tiny as equal.
    /// </summary>
    public static bool operator ==(Vector3 p, Vector3 q) => p.x == q.x && p.y == q.y && p.z == q.z;
    public static bool operator !=(Vector3 p, Vector3 q) => !(p == q);
    public override bool Equals(object other) => other is Vector3 v && this == v;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
}

[Serializable]
public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute
{
    public readonly string header;

    public HeaderAttribute(string header) => this.header = header;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
    public int order { get; set; }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}
