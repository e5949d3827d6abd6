/*
 * Resolves layer indices by name once, when the class is first used, and builds two 2D contact
 * filters from them: one passing only the hit-box layer, one passing only the two feet layers.
 */
using UnityEngine;

public static class LayersMgr
{
    public static readonly int HitLayer = LayerMask.NameToLayer("HitBox");

    public static readonly int AttackLayer = LayerMask.NameToLayer("AttackBox");

    public static readonly int NotDetected = LayerMask.NameToLayer("NotDetected");

    public static readonly int RoleFeetLayer = LayerMask.NameToLayer("RoleFeet");

    public static readonly int RoleJumpFeetLayer = LayerMask.NameToLayer("RoleJumpFeet");

    public static readonly int TrapLayer = LayerMask.NameToLayer("Trap");

    public static readonly LayerMask HitLayerMask = LayerMask.GetMask(LayerMask.LayerToName(HitLayer));

    public static readonly LayerMask TrapLayerMask;

    public static readonly ContactFilter2D ContactFilter2D = new ContactFilter2D();

    public static readonly ContactFilter2D TrapContactFilter2D = new ContactFilter2D();

    static LayersMgr()
    {
        ContactFilter2D.NoFilter();
        ContactFilter2D.useLayerMask = true;
        ContactFilter2D.layerMask = HitLayerMask;

        // NoFilter resets the filter before the mask is enabled; TrapLayerMask is readonly, so it
        // can only be assigned here in the static constructor.
        TrapContactFilter2D.NoFilter();
        TrapLayerMask = LayerMask.GetMask(
            LayerMask.LayerToName(RoleFeetLayer),
            LayerMask.LayerToName(RoleJumpFeetLayer));
        TrapContactFilter2D.useLayerMask = true;
        TrapContactFilter2D.layerMask = TrapLayerMask;
    }
}
