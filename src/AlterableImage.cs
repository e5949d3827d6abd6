/*
 * Swaps the sprite shown by this object's Image by index into the sprites array, and resizes the
 * Image to the new sprite's native size.
 */
using UnityEngine.UI;
using UnityEngine;

public class AlterableImage : MonoBehaviour
{
    public Sprite[] sprites;

    private int idx;

    private Image image;

    public int Index
    {
        get { return idx; }
        set
        {
            idx = value;
            image.sprite = sprites[idx];
            image.SetNativeSize();
        }
    }

    // Use this for initialization
    private void Awake()
    {
        idx = 0;
        // Reuses an existing Image or adds one, so Index can be set any time after Awake.
        image = gameObject.GetComponent<Image>();
        if (image == null)
        {
            image = gameObject.AddComponent<Image>();
        }
    }
}
