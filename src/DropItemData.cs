/*
 * Empty ScriptableObject with no fields, made from the Config/DropData menu entry.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Config/DropData")]
public class DropItemData : ScriptableObject
{
}
