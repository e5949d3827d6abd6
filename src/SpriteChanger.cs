/*
 * Tints ren with color while a collider tagged as the player is inside the trigger, and restores
 * the color captured in Awake when that collider leaves.
 */
using UnityEngine;

public class SpriteChanger : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer ren;
    [SerializeField]
    private Color color;

    private Color origin;

    void Awake()
    {
        origin = ren.color;
    }

    void OnTriggerEnter2D( Collider2D other )
    {
        if( other.tag == TagMgr.Player )
        {
            ren.color = color;
        }
    }

    void OnTriggerExit2D( Collider2D other )
    {
        if( other.tag == TagMgr.Player )
        {
            ren.color = origin;
        }
    }
}
