using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One room on the mini-map; pos is its zero-based grid cell.
/// </summary>
public class MapBox
{
    const float Size = 40;

    public ScenePos pos;
    public Image img;
    public MapBoxStatus Status { get; set; }
    public MapBoxInfo MapBoxInfo { get; set; }

    /// <summary>
    /// Makes the box's image under parent, one Size step per column and row (rows go down).
    /// </summary>
    public void Init(Transform parent)
    {
        img = new GameObject("MapBox" + pos.x + "_" + pos.y).AddComponent<Image>();
        img.transform.SetParent(parent, false);
        img.transform.localPosition = new Vector3(pos.x * Size, -pos.y * Size, 0);
        img.gameObject.SetActive(false);
    }
}
