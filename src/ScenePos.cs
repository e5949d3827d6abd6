using System;

/// <summary>
/// A cell of a level's room grid. Level data and the player's map position are one-based;
/// ToArrayIndex gives the zero-based [y, x] array index.
/// </summary>
[Serializable]
public struct ScenePos
{
    public int x;
    public int y;

    public ScenePos ToArrayIndex()
    {
        return new ScenePos { x = x - 1, y = y - 1 };
    }

    public static bool operator ==(ScenePos a, ScenePos b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(ScenePos a, ScenePos b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is ScenePos && this == (ScenePos)obj;
    }

    public override int GetHashCode()
    {
        return x ^ (y << 16);
    }
}
