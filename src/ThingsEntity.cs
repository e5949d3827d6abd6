/// <summary>
/// 玩家身上的实物实例，唯一
/// </summary>
public sealed class ThingsEntity : ItemEntity
{
	public ThingsEntity()
	{
	}

	/// <summary>
	/// Passes the id and data to ItemEntity and adds nothing of its own.
	/// </summary>
	public ThingsEntity(int id, ItemData item)
		: base(id, item)
	{
	}
}
