using UnityEngine;

/// <summary>
/// The labels the inspector shows for the elements of an array field.
/// </summary>
public class ElementNameAttribute : PropertyAttribute
{
    public readonly string[] names;

    public ElementNameAttribute(params string[] names)
    {
        this.names = names;
    }
}
