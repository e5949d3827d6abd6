/*
 * Cube-style hex coordinates: X and Z are stored, and Y is derived so that the three always sum to
 * zero. The offset factories pass their arguments through unchanged. The two position converters
 * turn a grid-local point back into the column and row indices HexGrid uses for its pointy-top and
 * flat-top layouts.
 */
using UnityEngine;

[System.Serializable]
public struct HexCoordinates
{

    [SerializeField]
    private int x, z;

    public HexCoordinates(int x, int z)
    {
        this.x = x;
        this.z = z;
    }

    public int X
    {
        get
        {
            return x;
        }
    }

    public int Y
    {
        get
        {
            return -X - Z;
        }
    }

    public int Z
    {
        get
        {
            return z;
        }
    }

    public static HexCoordinates FromVertOffsetCoordinates(int x, int z)
    {
        return new HexCoordinates(x, z);
    }

    public static HexCoordinates FromHorOffsetCoordinates(int x, int z)
    {
        return new HexCoordinates(x, z);
    }

    public override string ToString()
    {
        return "(" + X.ToString() + ", " + Y.ToString() + ", " + Z.ToString() + ")";
    }

    public string ToStringOnSeparateLines()
    {
        return X.ToString() + "\n" + Y.ToString() + "\n" + Z.ToString();
    }

    public static HexCoordinates FromPositionVert(Vector3 pos, float outerRadius, float innerRadius)
    {
        // Example with outerRadius 1 and innerRadius 0.866025404: cell (0, 1) is centred at
        // (0.866, 0, 1.5), so x is 0.5 and offset 0.5. That makes x 0 and y -1, rounding gives 0,
        // -1, 1, and the result is (0 + 1/2, 1) = (0, 1).
        float x = pos.x / (innerRadius * 2f);
        float y = -x;

        float offset = pos.z / (outerRadius * 3f);
        x -= offset;
        y -= offset;

        int iX = Mathf.RoundToInt(x);
        int iY = Mathf.RoundToInt(y);
        int iZ = Mathf.RoundToInt(-x - y);

        // Rounding can break the zero sum; the axis with the largest rounding error is then
        // rebuilt from the other two, and only X or Z is ever rebuilt.
        if (iX + iY + iZ != 0)
        {
            float dX = Mathf.Abs(x - iX);
            float dY = Mathf.Abs(y - iY);
            float dZ = Mathf.Abs(-x - y - iZ);

            if (dX > dY && dX > dZ)
            {
                iX = -iY - iZ;
            }
            else if (dZ > dY)
            {
                iZ = -iX - iY;
            }
        }
        // iZ / 2 is integer division, undoing the half-cell shift SetVertCell gives odd rows.
        return new HexCoordinates(iX + iZ / 2, iZ);
    }

    public static HexCoordinates FromPositionHor(Vector3 pos, float outerRadius, float innerRadius)
    {
        // Same steps with the axes swapped: z measures across cells, x sets the offset, and the
        // half-cell correction lands on the second value returned.
        float x = pos.z / (innerRadius * 2f);
        float y = -x;

        float offset = pos.x / (outerRadius * 3f);
        x -= offset;
        y -= offset;

        int iX = Mathf.RoundToInt(x);
        int iY = Mathf.RoundToInt(y);
        int iZ = Mathf.RoundToInt(-x - y);

        if (iX + iY + iZ != 0)
        {
            float dX = Mathf.Abs(x - iX);
            float dY = Mathf.Abs(y - iY);
            float dZ = Mathf.Abs(-x - y - iZ);

            if (dX > dY && dX > dZ)
            {
                iX = -iY - iZ;
            }
            else if (dZ > dY)
            {
                iZ = -iX - iY;
            }
        }
        return new HexCoordinates(iZ, iX + iZ / 2);
    }
}
