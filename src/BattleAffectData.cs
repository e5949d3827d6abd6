/*
 * A serializable holder of one int id and nothing else.
 */
using System;

[Serializable]
public class BattleAffectData
{
    public int id;
}
