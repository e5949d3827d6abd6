/*
 * Main menu view. Each click on a configured button instantiates a fresh copy of its bound UI and
 * loads it under this screen, so repeated clicks create new copies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action
using UniRx;

public class MainScreen : UI {
	[Serializable]
	public struct ButtonBindMudle
	{
		public Button btn;
		public UI ui;
	}

	public ButtonBindMudle[] modules;
	public Button StoryBtn;
	public Dropdown levels;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
		foreach (var m in modules)
		{

			m.btn.OnClickAsObservable().Subscribe(a => {
				UIMgr.LoadUI(GameObject.Instantiate(m.ui), transform);
			});
		}
    }

    public override void OnDeinitView()
    {
        base.OnDeinitView();
    }
}
