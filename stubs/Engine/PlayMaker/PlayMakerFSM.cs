// Plain stand-in of PlayMakerFSM, FsmTemplate and PlayMakerGlobals (PlayMaker): the component running an Fsm, and its assets.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public Fsm Fsm = new Fsm();
    public FsmTemplate FsmTemplate;
    [System.NonSerialized] Fsm initialized;
    [System.NonSerialized] bool restartOnEnable;

    public string FsmName
    {
        get => Fsm.Name;
        set => Fsm.Name = value;
    }

    public static PlayMakerFSM FindFsmOnGameObject(GameObject go, string fsmName)
    {
        foreach (var fsm in go.GetComponents<PlayMakerFSM>())
        {
            if (fsm.FsmName == fsmName) return fsm;
        }
        return null;
    }

    public void SetFsmTemplate(FsmTemplate template)
    {
        FsmTemplate = template;
        var running = Fsm.Started;
        Fsm.Stop();
        Init();
        if (running) Fsm.Start();
    }

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    void Init()
    {
        var fsm = Fsm ?? new Fsm();
        if (FsmTemplate != null)
        {
            fsm = Fsm.Copy(FsmTemplate.Fsm ?? new Fsm());
            fsm.Name = Fsm != null ? Fsm.Name : fsm.Name;
        }
        Fsm = initialized = fsm;
        Fsm.Init(this);
    }

    void Awake()
    {
        if (initialized != Fsm || Fsm == null) Init();
    }

    void Start() => Fsm.Start();

    void OnEnable()
    {
        if (!restartOnEnable) return;
        restartOnEnable = false;
        Fsm.Start();
    }

    void OnDisable()
    {
        restartOnEnable = Fsm.Started;
        Fsm.Stop();
    }

    void Update() => Fsm.Update();

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the active state's actions hear the contact, here and in the two handlers below;
        // PlayMaker also sends the FSM its trigger system event, which this stub never sends.
        if (Fsm.HandleTriggerEnter2D) Fsm.Trigger2D(a => a.DoTriggerEnter2D(other));
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (Fsm.HandleTriggerStay2D) Fsm.Trigger2D(a => a.DoTriggerStay2D(other));
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (Fsm.HandleTriggerExit2D) Fsm.Trigger2D(a => a.DoTriggerExit2D(other));
    }
}

public class FsmTemplate : ScriptableObject
{
    public Fsm Fsm = new Fsm();
}

public class PlayMakerGlobals : ScriptableObject
{
    static PlayMakerGlobals instance;

    public FsmVariables Variables = new FsmVariables();

    public static PlayMakerGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<PlayMakerGlobals>("PlayMakerGlobals");
                if (instance == null) instance = CreateInstance<PlayMakerGlobals>();
                instance.Variables ??= new FsmVariables();
            }
            return instance;
        }
    }
}
