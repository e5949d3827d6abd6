/*
 * Describes one attack skill as an asset made from the Config/AttackSkill menu: id, cooldown,
 * priority and HP-reduction percent, plus arrays of attack, break, release, audio and HP arguments
 * and single hit-break, tracking, blur and flash settings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Config/AttackSkill")]
public class AttackSkill : ScriptableObject
{
    public int id;
    public float cd;
    public string name;
    public int priority;
    public int hpReducePercent;
    public AttackArgs[] attacks;
    public BreakArgs[] breaks;
    public ReleaseArgs[] releases;
    public HitBreakArgs hitBreak;
    public AudioArgs[] audios;
    public HpArgs[] hpArgs;
    public TrackPlayerArgs track;
    public BlurArgs blur;
    public FlashArgs flash;
}
