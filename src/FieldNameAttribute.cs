using UnityEngine;

/// <summary>
/// The label the inspector shows for a field.
/// </summary>
public class FieldNameAttribute : PropertyAttribute
{
    public readonly string label;

    public FieldNameAttribute(string label)
    {
        this.label = label;
    }
}
