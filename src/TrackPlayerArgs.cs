using System;

/// <summary>
/// Authored with an AttackSkill; nothing in the code reads it yet.
/// </summary>
[Serializable]
public class TrackPlayerArgs
{
}
