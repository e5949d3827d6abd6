/*
 * Shows a titled yes/no dialog whose ConfirmInfo carries the title and a callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public struct ConfirmInfo
{
    public string title;
    public Action<bool> cb;
    public ConfirmInfo(string title, Action<bool> cb)
    {
        this.title = title;
        this.cb = cb;
    }
}

[UIModule("confirmbox", "ConfirmBox", null, UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class ConfirmBox : UI
{
    public TextMeshProUGUI title;
    public Button cancel;
    public Button confirm;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        var info = (ConfirmInfo)data;
        title.text = info.title;
        // Each button unloads this dialog first and then calls the callback, with false for cancel
        // and true for confirm.
        cancel.onClick.AddListener(() =>
        {
            UIMgr.UnloadUI<ConfirmBox>(this);
            info.cb(false);
        });
        confirm.onClick.AddListener(() =>
        {
            UIMgr.UnloadUI<ConfirmBox>(this);
            info.cb(true);
        });
    }
}
