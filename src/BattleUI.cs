using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD; BattleUIModule drives it.
/// </summary>
public class BattleUI : UI
{
    /// <summary>
    /// A battle item slot: its icon, its count and the button that uses it.
    /// </summary>
    [Serializable]
    public struct BattleUiItem
    {
        public Image icon;
        public Text text;
        public Button itemBtn;
    }

    public Text level;
    public Button PauseBtn;
    public Transform pauseLayer;
    public Image playerHpBar;
    public Image expBar;
    public Text playerLevel;
    public Transform coin;
    public Transform diamond;
    /// <summary>
    /// Speed of a picked-up coin flying to its counter.
    /// </summary>
    public float speed;
    public BattleUiItem[] BattleUiItems;
    public Transform skills;
    public ReliveLayer reliveLayer;
    public Animation playerHitEffect;
    public Image comboIcon;
    public Text comboText;
    public Transform damageLayer;
    public MiniMapUi MiniMapUi;
}
