using System;

/// <summary>
/// Marks a buff gives (buffSign) or blocks (immueSign). Palsy stuns; YourDaddy purges and blocks
/// buffs that are not beneficial.
/// </summary>
[Flags]
public enum BuffSignType
{
    None = 0,
    Palsy = 1,
    YourDaddy = 2,
}
