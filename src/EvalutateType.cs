/// <summary>
/// Level goals in EvalutateInfo's order.
/// </summary>
public enum EvalutateType
{
    PASS_LEVEL,
    TIME,
    TANGSENG_HP,
    WUKONG_HP,
    HIT_COUNT,
    DRINK_COUNT,
    MAX_COMBO,
    GEM_PERCENT,
}
