/*
 * Holds one active scene object under a root transform. Setting a new scene destroys the previous
 * scene's GameObject before the new one is parented.
 */
using UnityEngine;

/// <summary>
/// 滚动等序列,所有功能全局单例，也是链式事件
/// 此处用来管理不同的功能界面
/// 游戏主界面，匹配界面，结算界面，
/// </summary>
public class GameSceneManager : GameModule
{
	[SerializeField]
	private Transform m_Root;

	private GameScene m_Current;

	public GameScene current => m_Current;

	public void SetScene(GameScene gameScene)
	{
		// Clearing first means the old scene is destroyed even when the same object is passed in
		// again.
		UnloadCurrentScene();
		m_Current = gameScene;
		m_Current.transform.SetParent(m_Root);
	}

	public void UnloadCurrentScene()
	{
		if (m_Current != null)
		{
			Object.Destroy(m_Current.gameObject);
			m_Current = null;
		}
	}
}
