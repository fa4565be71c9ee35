using UnityEngine;

/// <summary>
/// Float vectors and colours held in the story data; BitRecover stores them as hundredths.
/// </summary>
public class FVector2
{
    public float x;
    public float y;
    public FVector2(float _x, float _y)
    {
        x = _x;
        y = _y;
    }
    public FVector2(Vector2 v)
    {
        set(v);
    }
    public static FVector2 zero { get { return new FVector2(0, 0); } }
    public static FVector2 one { get { return new FVector2(1, 1); } }
    public Vector2 vector()
    {
        return new Vector2(x, y);
    }
    public void set(Vector2 v)
    {
        x = v.x;
        y = v.y;
    }
    public static FVector2 operator +(FVector2 a, FVector2 b)
    {
        return new FVector2(a.x + b.x, a.y + b.y);
    }
    public static implicit operator FVector2(FVector3 v)
    {
        return new FVector2(v.x, v.y);
    }
    public bool Equals(Vector2 v)
    {
        return x == v.x && y == v.y;
    }
    public override string ToString()
    {
        return "(" + x + "," + y + ")";
    }
}

public class FVector3
{
    public float x;
    public float y;
    public float z;
    public FVector3(float _x, float _y, float _z)
    {
        x = _x;
        y = _y;
        z = _z;
    }
    public static FVector3 zero { get { return new FVector3(0, 0, 0); } }
    public static FVector3 one { get { return new FVector3(1, 1, 1); } }
    public Vector3 vector()
    {
        return new Vector3(x, y, z);
    }
    public void set(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }
    public override string ToString()
    {
        return "(" + x + "," + y + "," + z + ")";
    }
}

public class IColor
{
    public float r;
    public float g;
    public float b;
    public float a;
    public IColor(float _r, float _g, float _b, float _a)
    {
        r = _r;
        g = _g;
        b = _b;
        a = _a;
    }
    public IColor(Color c)
    {
        set(c);
    }
    public static IColor white { get { return new IColor(1, 1, 1, 1); } }
    public static IColor black { get { return new IColor(0, 0, 0, 1); } }
    public Color color()
    {
        return new Color(r, g, b, a);
    }
    public void set(Color c)
    {
        r = c.r;
        g = c.g;
        b = c.b;
        a = c.a;
    }
}
