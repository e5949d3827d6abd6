/*
 * A serializable holder of stone data records, each carrying a description.
 */
using System;

[Serializable]
public class SkillDataObsolete
{
    public StoneData[] stones;
}
