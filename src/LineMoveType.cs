/// <summary>
/// X is 0 and the default value; Y is 1.
/// </summary>
public enum LineMoveType
{
    X,
    Y,
}
