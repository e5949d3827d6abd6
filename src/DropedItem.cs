/*
 * ItemDropper.TryDrop adds this component to each loaded drop, passing it the sprite, the drop
 * entry and the position.
 */
using System; 
using UnityEngine;
using UniRx;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DropedItem : MonoBehaviour { 
	public void DoDrop(Sprite sprite, ItemDropper.DropInfo info, Vector3 pos)
    {
       
    }
}
