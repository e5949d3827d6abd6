/*
 * Config asset: an AttackSkill that also lists buffs to add.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Config/MonsterAttackSkill")]
public class MonsterAttackSkill : AttackSkill
{
    public AddBuffInfo[] buffs;


}
