/*
 * Reads GameManager.Instance, then passes a UI found in the scene to UIMgr.LoadUI.
 */
using UnityEngine;

/// <summary>
/// 通过加载UI的Prefab(多个)  运行UI中的脚本
/// </summary>
public class UITestRunner : MonoBehaviour{
  private void Start()
    {
        var _gm = GameManager.Instance;
        UI ui = GameObject.FindObjectOfType<UI>();
        UIMgr.LoadUI(ui);
    }
}
