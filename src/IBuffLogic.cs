using System;

/// <summary>
/// A buff applied to a role, driven by its BattleBuff.
/// </summary>
public interface IBuffLogic : IDisposable
{
    BaseBuffData GetBuffData();
    void Init(BaseBuffData data, Role role);
    void Replace(float time, BaseBuffData data);
    void Update(float time);
}
