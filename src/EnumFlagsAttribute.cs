using UnityEngine;

/// <summary>
/// Shows a [Flags] enum field as a mask in the inspector.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
