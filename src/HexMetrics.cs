/*
 * Fixed hexagon dimensions and unscaled corner tables for pointy-top and flat-top cells. Each
 * table has seven points, the last repeating the first, in the same order as HexGridInfo's corner
 * methods, but without its scale or configurable radius.
 */
using UnityEngine;

public static class HexMetrics
{
    // 尖顶
    public const float outerRadius = 0.32f;
    public const float innerRadius = 0.27712813f;
    public static Vector3[] vertCorners = {
        new Vector3(0, 0, outerRadius),
        new Vector3(innerRadius, 0, 0.5f * outerRadius),
        new Vector3(innerRadius, 0, -0.5f * outerRadius),
        new Vector3(0, 0, -outerRadius),
        new Vector3(-innerRadius, 0, -0.5f * outerRadius),
        new Vector3(-innerRadius, 0, 0.5f * outerRadius),
        new Vector3(0, 0, outerRadius),
    };

    // 平顶
    public static Vector3[] horCorners = {
        new Vector3(outerRadius, 0,0),
        new Vector3(0.5f * outerRadius, 0,-innerRadius),
        new Vector3(-0.5f * outerRadius, 0,-innerRadius),
        new Vector3(-outerRadius, 0,0),
        new Vector3(-0.5f * outerRadius, 0,innerRadius),
        new Vector3(0.5f * outerRadius, 0,innerRadius),
        new Vector3(outerRadius, 0,0),
    };
}
