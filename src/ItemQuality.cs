/// <summary>
/// In QualityNames' order: 普通, 优秀, 精良, 史诗, 传说.
/// </summary>
public enum ItemQuality
{
    COMMON,
    EXCELLENT,
    RARE,
    EPIC,
    LEGENDARY,
}
