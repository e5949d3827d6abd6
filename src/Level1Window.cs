/*
 * Base for windows whose close button, with its click sound, unloads the window once OnInitView
 * has run.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Level1Window : UI {

    public Button closeBtn;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        closeBtn.AddListenerPlayAudio(OnClose);
    }

    void OnClose()
    {
        UIMgr.UnloadUI(this);
    }

}
