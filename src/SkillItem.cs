/*
 * Skill icon view holding runtime skill data that Unity does not serialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillItem : MonoBehaviour {
	public Image icon;
	[System.NonSerialized]
	public DynamicAttackSkill data;
}
