/// <summary>
/// Why an asset changed, as reported to the platform's "asset_changed" event.
/// </summary>
public enum Stastics
{
    LevelFinished,
    UpgradeTalent,
    UpgradeElement
}
