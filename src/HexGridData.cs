using System;
using UnityEngine;

/// <summary>
/// Authored data of one hex cell: coor = x | z << 16; a sprite drawn on it, whether it blocks
/// the way, and its colour.
/// </summary>
[Serializable]
public struct HexGridData
{
    public int coor;
    public Sprite sprite;
    public GameObject go;
    public bool inmoveable;
    public Color color;
}
