using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's room grid on the battle HUD: a box per room, thisPos marks the player's room.
/// </summary>
public class MiniMapUi : MonoBehaviour
{
    public Text tips;
    public RectTransform bg;
    public Transform boxParent;
    public Transform thisPos;
    /// <summary>
    /// Room shapes, indexed by MapBoxInfo.spriteIndex.
    /// </summary>
    public Sprite[] sprites;
    public Sprite unknownSprite;
    public Sprite endSprite;

    /// <summary>
    /// Indexed [y, x] from zero; null where the level has no room.
    /// </summary>
    [NonSerialized]
    public MapBox[,] mapBoxs;

    /// <summary>
    /// Draws the box for its status: hidden rooms stay hidden, the exit shows its sign, rooms seen
    /// beside a visited one show as unknown, and visited rooms show their doors.
    /// </summary>
    public void RefreshBox(MapBox box, ScenePos playerArrayPos)
    {
        var img = box.img;
        img.gameObject.SetActive(box.Status != MapBoxStatus.Hide);
        img.transform.localEulerAngles = Vector3.zero;
        if (box.Status == MapBoxStatus.EndPos)
        {
            img.sprite = endSprite;
        }
        else if (box.Status == MapBoxStatus.Unknown)
        {
            img.sprite = unknownSprite;
        }
        else if (box.Status == MapBoxStatus.Show && box.MapBoxInfo != null)
        {
            img.sprite = sprites[box.MapBoxInfo.spriteIndex];
            img.transform.localEulerAngles = new Vector3(0, 0, box.MapBoxInfo.EulerAnglesZ);
        }
    }
}
