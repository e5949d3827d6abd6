/*
 * Picks which entry of the sprites array the SpriteRenderer shows; RandomIndex chooses uniformly
 * from 0 to sprites.Length minus 1.
 */
using UnityEngine;

public class AlterableSprite : MonoBehaviour
{
    public Sprite[] sprites;
    private int idx;

    public SpriteRenderer spRen;

    public int Index
    {
        get { return idx; }
        set
        {
            idx = value;
            spRen.sprite = sprites[idx];
        }
    }

    public void RandomIndex()
    {
        Index = Random.Range(0, sprites.Length);
    }

    // Use this for initialization
    private void Awake()
    {
        idx = 0;
    }
}
