/*
 * Instantiates a prefab as a child of the owner on state entry, places it by facing, and stores
 * the clone in saveObj.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using TelsaTor;

[ActionCategory("MyAction/Avatar")]
public class CreateReleaseEvent : FsmStateAction
{
    Avatar avatar;

    [RequiredField]
    public GameObject gameObject;
    public FsmGameObject saveObj;
    public Vector3 leftPos;
    public Vector3 rightPos;
    [ObjectType(typeof(FaceDirection))]
    public FsmEnum direction;

    public override void OnEnter()
    {
        var clone = UnityEngine.Object.Instantiate(gameObject);
        // Passing false keeps the prefab's local transform, so the positions below are relative to
        // the owner.
        clone.transform.SetParent(Owner.transform, false);
        if ((FaceDirection)direction.Value == FaceDirection.LEFT)
        {
            clone.transform.localPosition = leftPos;
        }
        else
        {
            // Non-left facings also set the clone's world rotation to (180,0,180).
            clone.transform.eulerAngles = new Vector3(180, 0, 180);
            clone.transform.localPosition = rightPos;
        }

        saveObj.Value = clone;
    }
}
