/*
 * Component holding a colour palette, an active colour and a HexGrid reference.
 */
using UnityEngine;

public class HexMapEditor : MonoBehaviour {
    private Color activeColor;
    public Color[] colors;
    public HexGrid hexGrid;
}
