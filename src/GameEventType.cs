/// <summary>
/// The messages of GameMessageBroker.
/// </summary>
public enum GameEventType
{
    LevelComplete,
    PlayerHpRefreshed,
    ChangeBattleItemNum,
    Pickuped,
    PlayerRelive,
    BodyEquipChanged,
    PlayerPropsChanged
}
