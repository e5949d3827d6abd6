/*
 * Start screen: tapping the background loads LevelScreen and then unloads this screen.
 */
using UnityEngine;
using UnityEngine.UI;

[UIModuleAttribute("initialscreen", "Initialscreen", null, UIModuleDestroyType.CloseUIAllDestroy)]
public class InitialScreen : UI {

	public Button bg;

	// Use this for initialization
	void Awake ()
	{
		bg.onClick.AddListener(() => {
			UIMgr.LoadUI<LevelScreen>();
			UIMgr.UnloadUI(this);
        });
	}
	
}
