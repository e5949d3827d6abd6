/// <summary>
/// Currencies in AssetNames' order; the item id of an asset is its value + 1.
/// </summary>
public enum AssetType
{
    COIN,
    DIAMOND,
    ENEGY,
}
