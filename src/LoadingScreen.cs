/*
 * Loading overlay that shows a tip, either the one given or one picked at random from the config
 * tips, plus a fill bar with a rounded-up percentage. ShowTips needs OnInitView first, and
 * enabling the overlay stops the GameManager's AudioSource.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

[UIModule("loadingscreen", "LoadingScreen", null, UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class LoadingScreen : UI {
	public Text tipsText;
	public Image progressBar;
	public Text progressText;

	private string[] tipses;

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
		tipses = GameManager.Instance.config.gameTips;
    }

	public void ShowTips(string text = null)
	{
		tipsText.text = text ?? tipses[UnityEngine.Random.Range(0, tipses.Length)];
	}

	public void SetProgress(float value)
	{
		progressBar.fillAmount = value;
		// Example: 0.421 becomes 42.1, which rounds up to 43%.
		progressText.text = string.Format("{0}%", Mathf.CeilToInt(value*100));
	}

	void OnEnable(){
		GameManager.Instance.GetComponent<AudioSource>().Stop();
	}
}
