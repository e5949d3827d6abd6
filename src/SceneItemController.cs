/*
 * Base for saveable scene items, holding a non-serialized id, a controller type and an opaque Data
 * value. SetData stores that value, and the base SaveData does nothing.
 */
using System; 
using UnityEngine; 
using Object = UnityEngine.Object;

public class SceneItemController : MonoBehaviour, ISceneItem {
	[NonSerialized]
	public int id;
	public ControllerType controllerType;
	public object Data;

	public virtual void SaveData ()
	{
	}

	public virtual void SetData (object data)
	{
		Data = data;
	}
}
