/// <summary>
/// Told by a SceneTrigger that activates it, with the current room.
/// </summary>
public interface ITriggerAble
{
    void OnTrigger(GameScene scene);
}
