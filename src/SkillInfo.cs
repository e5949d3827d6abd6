/// <summary>
/// 技能信息，与存储相关信息包含等级，换的左边
/// </summary>
public class SkillInfo
{
	public int _id;

	private SkillDataObsolete _data;

	public SkillInfo(int id, SkillDataObsolete data)
	{
		_id = id;
		_data = data;
	}

	public int Id => _id;

	public SkillDataObsolete Skill => _data;

	public int SelectStone
	{
		get
		{
			// The selected stone index, saved per skill id, defaults to 0.
			return DataManager.GetKey("Skill-" + _id + "-stone", 0);
		}
		set
		{
			DataManager.SetKey("Skill-" + _id + "-stone", value);
		}
	}

	/// <summary>
	/// Indexes the data's stones by the saved selection, so the stored index must lie within that
	/// array.
	/// </summary>
	public StoneData Stone => _data.stones[SelectStone];
}
