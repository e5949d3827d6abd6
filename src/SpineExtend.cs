using System;
using Spine;

public static class SpineExtend
{
    /// <summary>
    /// Dresses the named slots (or, with reverse, every other slot) in their attachment from the
    /// skin; slots that the skin does not cover keep theirs.
    /// </summary>
    public static void ChangeSlotAttachment(Skeleton skeleton, bool reverse, string[] slotNames, string skinName)
    {
        Skin skin = skeleton.Data.FindSkin(skinName);
        if (skin == null)
        {
            return;
        }
        for (int i = 0; i < skeleton.Slots.Count; i++)
        {
            Slot slot = skeleton.Slots.Items[i];
            bool named = Array.IndexOf(slotNames, slot.Data.Name) >= 0;
            if (named == reverse)
            {
                continue;
            }
            Attachment attachment = skin.GetAttachment(slot.Data.Index, slot.Data.AttachmentName);
            if (attachment != null)
            {
                slot.Attachment = attachment;
            }
        }
    }
}
