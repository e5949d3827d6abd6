/*
 * Each time the object is enabled, in edit mode as well as play mode, passes the serialized slot
 * names, reverse flag and skin name to SpineExtend.ChangeSlotAttachment for this object's
 * SkeletonAnimation skeleton.
 */
using UnityEngine;
using Spine.Unity;
using Spine;


[ExecuteInEditMode]
public class SkinChangeTester : MonoBehaviour
{
    [SerializeField]
    private bool reverse;
    [SerializeField]
    [SpineSlot( "", "", false )]
    private string[] slotNames;
    [SerializeField]
    [SpineSkin()]
    private string targetSkin;
    private void OnEnable()
    {
        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        SpineExtend.ChangeSlotAttachment( skeletonAnimation.Skeleton, reverse, slotNames, targetSkin );
    }
}
