/*
 * An editor-created asset holding element growth data, talent data and attack skills, with lookups
 * by id over these arrays. Unlock checks combine the element level, stored through DataManager
 * under "ElementLevel", with each talent's unlockLevel and prerequisite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Config/ElementConfig")]
public class ElementConfig : ScriptableObject
{
    public ElementData[] elementIncreases;
    /// <summary>
    /// 元素之种（树）
    /// </summary>
    public ElementTalentData[] elementTalents;

    public AttackSkill[] attackSkills;



    /// <summary>
    /// 元素技能等级（熟练度）
    /// </summary>
    public int elementLevel { get { return DataManager.GetKey("ElementLevel", 0); }set { DataManager.SetKey("ElementLevel", value); } }

    public ElementTalentData GetElementTalent(int id)
    {
        return Array.Find(elementTalents, ele => ele.id == id);
    }

    /// <summary>
    /// With unlockId 0 only the level matters; otherwise the prerequisite talent must also have
    /// talentLevel above 0. E.g. elementLevel 3, unlockLevel 2 and a prerequisite at talentLevel 0
    /// gives false.
    /// </summary>
    public bool IsTalentUnlocked(int id)
    {
        var talentData = GetElementTalent(id);
        // 如果依赖前置技能
        if (talentData.unlockId != 0)
        {
            return elementLevel >= talentData.unlockLevel && GetElementTalent(talentData.unlockId).talentLevel > 0;
        }
        return elementLevel >= talentData.unlockLevel;
    }

    /// <summary>
    /// 获取子技能数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T[] GetSkills<T>() where T : AttackSkill
    {
        // Keeps skills whose runtime type is T or derives from it, in array order.
        var skills = new List<T>();
        for (int i = 0; i < attackSkills.Length; i++)
        {
            if(attackSkills[i] is T)
            {
                skills.Add((T)attackSkills[i]);
            }
        }
        return skills.ToArray();
    }



    /// <summary>
    /// 获取技能数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public AttackSkill GetSkillData(int id)
    {
        return Array.Find(attackSkills , a => a.id == id);
    }

    /// <summary>
    /// 获取技能数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public T GetSkillData<T>(int id) where T : AttackSkill
    {
        // A missing id gives null; a skill of another subtype makes the cast throw
        // InvalidCastException.
        return (T)Array.Find(attackSkills , a => a.id == id);
    }
}
