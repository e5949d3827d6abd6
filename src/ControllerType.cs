/// <summary>
/// What a room keeps of a SceneItemController between visits: nothing, whether it was
/// destroyed, or its Data.
/// </summary>
public enum ControllerType
{
    None,
    Destroy,
    Status,
}
