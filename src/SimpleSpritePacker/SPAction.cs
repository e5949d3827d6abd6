/*
 * Serializable record pairing one sprite add or remove with its asset and info.
 */
using UnityEngine;

namespace SimpleSpritePacker{
[System.Serializable]
public class SPAction
{
	public enum ActionType{
		Sprite_Add = 0,
		Sprite_Remove = 1
	}

	public ActionType actionType;
	public Object resource;
	public SPSpriteInfo spriteInfo;
}
}
