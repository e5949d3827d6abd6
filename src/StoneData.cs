/*
 * A serializable record whose only field is a description string.
 */
using System;

[Serializable]
public class StoneData
{
    public string desc;
}
