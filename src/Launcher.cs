/*
 * Before the first scene loads, targets 60 fps, keeps the screen awake, starts UniRx's main-thread
 * dispatcher and loads CustomVars; Start then opens InitialScreen.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class Launcher : MonoBehaviour
{
    [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        MainThreadDispatcher.Initialize();
        //预加载CustomVars
        CustomVars.Instance = Resources.Load<CustomVars>("CustomVars");
    }

    // Start is called before the first frame update
    void Start()
    {
        UIMgr.LoadUI<InitialScreen>();
    }

}
