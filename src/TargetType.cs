/// <summary>
/// Who a triggered buff goes to; ENEMYS is every role of a camp.
/// </summary>
public enum TargetType
{
    SELF,
    ENEMY,
    ENEMYS,
}
