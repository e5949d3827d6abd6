/*
 * Event payload that carries whether an equipment piece is now worn.
 */
using System;

public class BodyEquipChangeEvent : EventArgs
{
    public readonly bool dressed;

    public BodyEquipChangeEvent(bool dressed)
    {
        this.dressed = dressed;
    }
}
