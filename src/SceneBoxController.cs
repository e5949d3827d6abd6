/*
 * A scene box whose saved state is a fresh placeholder object; restoring data also sends
 * "sceneDataEvent" to its "beaten" FSM when it has one.
 */
using System; 
using UnityEngine; 
using Object = UnityEngine.Object;

public class SceneBoxController : SceneItemController {
	public override void SaveData()
	{
		base.SaveData();
		Data = new object();
	}

	public override void SetData(object data)
	{
		base.SetData(data);
		var fsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "beaten");
		if (fsm != null)
		{
			fsm.Fsm.Event("sceneDataEvent");
		}
	}

}
