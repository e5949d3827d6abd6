using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A damage number on the battle HUD.
/// </summary>
public class DamageText : MonoBehaviour
{
    public void SetValue(int value)
    {
        GetComponent<Text>().text = value.ToString();
    }
}
