using System;
using UnityEngine;

/// <summary>
/// Shows a field as a bit mask of the [Flags] enum enumType in the inspector.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
    public readonly Type enumType;

    public BitMaskAttribute(Type enumType)
    {
        this.enumType = enumType;
    }
}
