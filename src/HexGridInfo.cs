/*
 * Serializable settings for HexGrid: cell counts, outer radius, scale and orientation, plus corner
 * offsets built from them. row is the number of cells per line along x, and col is the number of
 * lines. innerRadius is not saved and is only set by HexGrid.Refresh, so the corner methods need
 * Refresh to have run first.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.U2D;

[Serializable]
public class HexGridInfo
{
    public IntReactiveProperty row = new IntReactiveProperty(6), col = new IntReactiveProperty(6);
    public FloatReactiveProperty outerRadius;
    [NonSerialized] public float innerRadius;
    public float scale;
    public bool vert = true;

    public Vector3[] GetVertCorners()
    {
        // Pointy-top hexagon starting on +z and going clockwise seen from above; the seventh point
        // repeats the first, so corners[i + 1] is valid for i up to 5.
        return new Vector3[]
        {
            new Vector3(0, 0, outerRadius.Value * scale),
            new Vector3(innerRadius * scale, 0, 0.5f * outerRadius.Value * scale),
            new Vector3(innerRadius * scale, 0, -0.5f * outerRadius.Value * scale),
            new Vector3(0, 0, -outerRadius.Value * scale),
            new Vector3(-innerRadius * scale, 0, -0.5f * outerRadius.Value * scale),
            new Vector3(-innerRadius * scale, 0, 0.5f * outerRadius.Value * scale),
            new Vector3(0, 0, outerRadius.Value * scale),
        };
    }

    public Vector3[] GetHorCorners()
    {
        // Flat-top version, starting on +x.
        return new Vector3[] {
            new Vector3(outerRadius.Value * scale, 0,0),
            new Vector3(0.5f * outerRadius.Value* scale, 0, -innerRadius* scale),
            new Vector3(-0.5f * outerRadius.Value* scale, 0, -innerRadius* scale),
            new Vector3(-outerRadius.Value* scale, 0, 0),
            new Vector3(-0.5f * outerRadius.Value* scale, 0, innerRadius* scale),
            new Vector3(0.5f * outerRadius.Value* scale, 0, innerRadius* scale),
            new Vector3(outerRadius.Value* scale, 0,0),
        };
    }
}
