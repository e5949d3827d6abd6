/*
 * Tag names kept as shared static strings, so every comparison uses one spelling.
 */
using UnityEngine;

public static class TagMgr
{
    public static readonly string Monsters = "Monsters";

    public static readonly string Player = "Player";

    public static readonly string Item = "Item";

    public static readonly string Trap = "Trap";

}
