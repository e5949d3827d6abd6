using UnityEngine;

/// <summary>
/// An HP bar over a role: fill is scaled along x to the HP fraction.
/// </summary>
public class HpBar : MonoBehaviour
{
    public Transform fill;

    public void FillAmount(float amount)
    {
        var scale = fill.localScale;
        scale.x = Mathf.Clamp01(amount);
        fill.localScale = scale;
    }
}
