/*
 * Test setup that finds the GameScene in the loaded scene, creates the battle UI module, picks a
 * player start position, and registers both with SceneDataMgr.
 */
using UnityEngine;

public class SceneTestRunner : MonoBehaviour {

    public Vector2 playerPos;
    public float shakeValue = 0.05f;
    public float shakeInterval = 0.1f;
    public int shakeCount = 5;

    void Awake()
    {
        // A GameScene must exist, because FindObjectOfType returns null if none is found, and the
        // next lines would then fail.
        GameScene scene = GameObject.FindObjectOfType<GameScene>();
        UIModuleMgr.CreateUIModule<BattleUIModule>();
        // A zero defaultPos counts as unset, so the inspector's playerPos is kept.
        if(scene.defaultPos != Vector2.zero)
        {

            playerPos = scene.defaultPos;
        }
        
        SceneDataMgr.SetGameScene(scene, playerPos);

        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            GameManager gameMgr = GameManager.Instance;
            GameScene scene = gameMgr.GameSceneManager.current;
        }
    }
}
