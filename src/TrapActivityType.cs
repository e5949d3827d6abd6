/*
 * Bit flags that combine, so Nav together with Hit gives 3.
 */
using System;

[Flags]
public enum TrapActivityType
{
    None = 0,
    Nav = 1,
    Hit = 2,
    TriggerDamage = 4,
}
