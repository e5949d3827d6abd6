/*
 * A creatable config asset that only holds an array of sprites.
 */
using UnityEngine;


/// <summary>
/// 图片资源集合
/// </summary>
[CreateAssetMenu(menuName = "Config/SpriteAssets")]
public class SpriteAssets : ScriptableObject {

    public Sprite[] sprites;

}
