using UniRx;
using UnityEngine.UI;

/// <summary>
/// The coin, diamond and energy counts on the map screen, kept up to date while it is shown.
/// </summary>
[UIModule("mainscreen", "AssetsPanel", null, UIModuleDestroyType.None, 30)]
public class AssetsPanel : UI
{
    /// <summary>
    /// One Text per AssetType, in AssetType order.
    /// </summary>
    public Text[] assets;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        ItemManager itemManager = GameManager.Instance.itemManager;
        for (int i = 0; i < assets.Length; i++)
        {
            AssetType type = (AssetType)i;
            Text text = assets[i];
            itemManager.ObserveEveryValueChanged(m => m.GetAsset(type))
                .Subscribe(count => text.text = count.ToString())
                .AddTo(gameObject);
        }
    }
}
