/*
 * Stone choice popup for a skill. Setting Skill gives one toggle per stone its sprite, its
 * description and a listener, then moves the selection marker onto the skill's current stone.
 * Sprites must be set before Skill, indexed like the stones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; //for unityaction
using System; //for action

[UIModule("mainscreen", "StoneSelectUI", null, UIModuleDestroyType.None, 30)]
public class StoneSelectUI : UI {
	[SerializeField]
	private Transform stones;
	[SerializeField]
	private Transform selectImg;
	[SerializeField]
	private Button closeBtn;

	public Sprite[] Sprites { get; set; }

	public override void OnInitView(object data)
	{
		base.OnInitView(data);
		closeBtn.onClick.AddListener(OnClose);
	}

	private void OnClose()
	{
		UIMgr.UnloadUI<StoneSelectUI>();
	}

    public SkillInfo Skill
	{
		set
		{
			var stoneDatas = value.Skill.stones;
			for (int i = 0; i < stoneDatas.Length; i++)
			{
				// idx copies i, so each toggle's closure records its own stone index into
				// SelectStone and moves the marker there.
				var idx = i;
				var stone = stones.GetChild(i);
				// The view is reused, so the listener of the skill set before goes first.
				stone.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
				stone.GetComponent<Toggle>().onValueChanged.AddListener(selected => {
					if (selected)
					{
						value.SelectStone = idx;
						selectImg.position = stone.position;
					}
				});
				stone.GetComponent<Image>().sprite = Sprites[i];
				stone.Find("Text").GetComponent<Text>().text = stoneDatas[i].desc;
			}

			selectImg.position = stones.GetChild(value.SelectStone).position;

		}
	}

	public override void OnDeinitView()
    {
        base.OnDeinitView();
    }
}
