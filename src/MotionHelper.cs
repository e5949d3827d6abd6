using System;
using UnityEngine;

public static class MotionHelper
{
    /// <summary>
    /// Moves the transform's local position to the target along an arc. The returned function
    /// takes the time passed since its last call and says whether the transform has landed.
    /// </summary>
    public static Func<float, bool> ParabolicMove(Transform transform, Vector3 target, ParabolaMotionArgs args)
    {
        Vector3 start = transform.localPosition;
        float elapsed = 0f;
        return deltaTime =>
        {
            elapsed += deltaTime;
            float t = args.duration > 0f ? Mathf.Min(elapsed / args.duration, 1f) : 1f;
            Vector3 pos = Vector3.Lerp(start, target, t);
            pos.y += 4f * args.height * t * (1f - t);
            transform.localPosition = pos;
            return t >= 1f;
        };
    }
}
