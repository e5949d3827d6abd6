/// <summary>
/// The arc of MotionHelper.ParabolicMove: its peak above the straight line and its duration.
/// </summary>
public struct ParabolaMotionArgs
{
    public float height;
    public float duration;

    public ParabolaMotionArgs(float height, float duration)
    {
        this.height = height;
        this.duration = duration;
    }
}
