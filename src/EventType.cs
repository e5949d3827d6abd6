/// <summary>
/// The events of EventBus. It is keyed by name, so an event sent by its name string meets the
/// subscribers of the member with that name.
/// </summary>
public enum EventType
{
    OnPlayerInited,
    OnRoleDamaged
}
