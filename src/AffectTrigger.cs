/// <summary>
/// Serializable trigger entry; Unity skips Rate because it is a property.
/// </summary>
[System.Serializable]
public struct AffectTrigger
{
    public AffectTriggerType triggerType;
    public TargetType target;
    public int buffId;
    public int prop;

    public float Rate { get; set; }
}
