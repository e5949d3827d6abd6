/*
 * Plays the named clip when the state is entered: as music at the set volume when isBGM is set,
 * otherwise as a plain sound effect.
 */
using HutongGames.PlayMaker;
[ActionCategory("MyAction")]
public class PlayAudio : FsmStateAction {


    [RequiredField]
    public FsmString audioName;
    public bool isBGM;
    public float volume = 1;

	/// <summary>
	/// OnEnter
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();
        if (isBGM)
        {
            GameUtils.PlayMusic(audioName.Value,volume,false);
        }
        else
        {
            GameUtils.PlayAudio(audioName.Value);
        }
	}

}
