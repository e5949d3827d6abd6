using UnityEngine;

/// <summary>
/// The game's lasting services. Made on the first read of Instance from the prefab
/// Resources/GameManager, which carries the music AudioSource and the modules with their
/// inspector values (PropsManager.unlockeds, GameSceneManager's root).
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("GameManager"));
                go.name = "GameManager";
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<GameManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    public GameConfig config { get; private set; }

    public PropsManager propsManager { get; private set; }

    public ItemManager itemManager { get; private set; }

    public GameSceneManager GameSceneManager { get; private set; }

    public PlatformGateway platformGateway { get; private set; }

    private void Init()
    {
        config = Resources.Load<GameConfig>("GameConfig");
        propsManager = GetComponent<PropsManager>();
        itemManager = GetComponent<ItemManager>();
        GameSceneManager = GetComponent<GameSceneManager>();
        platformGateway = PlatformGateway.Create(gameObject);

        // PropsManager first: ItemManager dresses the saved equipment through it, which needs
        // the ElementConfig that PropsManager loads.
        GameModule[] modules = { propsManager, itemManager, GameSceneManager, platformGateway };
        foreach (var module in modules)
        {
            module.OnModuleInit(this);
        }
        foreach (var module in modules)
        {
            module.OnAllModuleInitComplete(this);
        }
    }
}
