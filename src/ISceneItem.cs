/// <summary>
/// Marks an object whose state a room keeps between visits.
/// </summary>
public interface ISceneItem
{
}
