/// <summary>
/// Values start at 1: value n shows the element at child n - 1 of the element view.
/// </summary>
public enum ElementType
{
    METAL = 1,
    WOOD,
    WATER,
    FIRE,
    EARTH,
}
