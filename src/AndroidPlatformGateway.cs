/*
 * Bridges the game's platform layer to Android Java classes through JNI: payment and quit requests
 * go to a Java payment class, and analytics calls go to a Java statistics class. OnModuleInit must
 * run first, since it creates both class handles that every later call uses. Java answers payments
 * and quit prompts through NativeCbProxy, which forwards to the C# callback given for that
 * request. SendEvent turns level events into begin, complete and fail reports, then re-sends one
 * "asset_changed" event per collected asset. Those events become Java HashMaps built through
 * JavaMap.
 */
using System;
using UnityEngine;

public class AndroidPlatformGateway : PlatformGateway
{
    public class JavaMap
    {
        public AndroidJavaObject map;

        public JavaMap(AndroidJavaObject map)
        {
            this.map = map;
        }

        /// <summary>
        /// Looks up the map's put method by its JNI signature and wraps the key as a Java String. A
        /// C# string value is wrapped as a Java String. Any other value goes through its string
        /// form into a java.lang.Integer, so it must format as a whole number: 7 becomes
        /// Integer("7").
        /// </summary>
        public void putIn(string key, object value)
        {
            IntPtr methodID = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
            object[] args = new object[2];
            args[0] = new AndroidJavaObject("java.lang.String", key);

            if (typeof(string).IsInstanceOfType(value))
            {
                args[1] = new AndroidJavaObject("java.lang.String", value);
            }
            else
            {
                args[1] = new AndroidJavaObject("java.lang.Integer", string.Empty + value);
            }

            AndroidJNI.CallObjectMethod(map.GetRawObject(), methodID, AndroidJNIHelper.CreateJNIArgArray(args));
        }
    }


    /// <summary>
    /// Implements a Java listener interface. Java calls onPayFinish and onQuitCallBack by name, so
    /// both names must match the interface. Each proxy carries one callback, and a null callback is
    /// simply ignored.
    /// </summary>
    public class NativeCbProxy : AndroidJavaProxy
    {
        private Action<bool, string> payCb;

        private Action<bool> quitCb;

        public NativeCbProxy(Action<bool, string> payCb, Action<bool> quitCb)
            : base("com.zenbevik.natives.NativeCbListener")
        {
            this.payCb = payCb;
            this.quitCb = quitCb;
        }

        private void onPayFinish(bool status, string errorCode)
        {
            if (payCb != null)
            {
                payCb(status, errorCode);
            }
        }

        private void onQuitCallBack(bool status)
        {
            if (quitCb != null)
            {
                quitCb(status);
            }
        }
    }


    private AndroidJavaClass jc;

    private AndroidJavaClass stjc;
    /// <summary>
    /// Holds the level name stored on "begin". Later completed, failed and cancel reports, and
    /// asset reports tagged LevelFinished, use it.
    /// </summary>
    private string mLevelName = "1-1";
    private int mLevelwave = 0;
    private string mMissionId;
    private int propApNum = 0;
    private int propHpNum = 0;
    private int propDpNum = 0;
    private int propRcNum = 0;
    private int propRmNum = 0;
    /// <summary>
    /// Shared holder whose map is replaced with a fresh HashMap on each OnAssetChangedEvent call.
    /// </summary>
    JavaMap javaMap = new JavaMap(null);
    public override void OnModuleInit(GameManager mgr)
    {
        jc = new AndroidJavaClass("com.zenbevik.natives.Pay");
        stjc = new AndroidJavaClass("com.zenbevik.natives.Statistics");
        // Both class handles are null until this runs, so Pay, Quit and every statistics call
        // depend on it.
        jc.CallStatic("javaInit");
    }

    public override bool hasMoreGame
    {
        get
        {
            return (false);
        }
    }

    public override bool hasQuit
    {
        get
        {
            return true;
        }
    }

    public override void Pay(string channel, int id, Action<bool, string> cb)
    {
        if (cb != null)
        {
            // No request is sent to Java when cb is null, so the caller gets no result.
            jc.CallStatic("doPay", channel, new NativeCbProxy(cb, null), id);
        }
    }

    public override void ShowMoreGame(Action cb)
    {

        if (cb != null)
        {
            cb();
        }
    }

    public override void Quit(Action<bool> cb)
    {
        if (cb != null)
        {
            jc.CallStatic("onBackPressed", new NativeCbProxy(null, cb));
        }
    }

    public void OnEvent(string actionId, JavaMap javamap)
    {
        if (javamap != null) {
            stjc.CallStatic("onEvent",actionId,javamap.map);
        }
    }

    public void onReward(double virtualCurrencyAmount, string reason)
    {
        stjc.CallStatic("onReward", virtualCurrencyAmount, reason);
    }

    public void onPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        stjc.CallStatic("onPurchase", item, itemNumber, priceInVirtualCurrency);
    }

    public void onUse(string item, int itemNumber)
    {
        stjc.CallStatic("onUse", item, itemNumber);
    }

    public void onBegin(string missionId)
    {
        stjc.CallStatic("onBegin", missionId);
    }

    public void onCompleted(string missionId)
    {
        stjc.CallStatic("onCompleted", missionId);
    }

    public void onFailed(string missionId, string cause)
    {
        stjc.CallStatic("onFailed", missionId,cause);
    }

    public override void SendEvent(PlatformGateway.Event evt)
    {
        switch (evt.name)
        {
            case "leveluse":
                var ce = (PlatformGateway.CommonEvent)evt;
                string state = (string)ce.args[1];
                switch (state) {
                    case "begin":
                        mLevelName = (string)ce.args[0];
                        onBegin(mLevelName);
                        break;
                    case "completed":
                        onCompleted(mLevelName);

                        // Each collected asset count is re-sent through SendEvent as an
                        // "asset_changed" event tagged LevelFinished, so it reaches
                        // OnAssetChangedEvent with the level name as status.
                        BattleUIModule bat = UIModuleMgr.OpenUIModule<BattleUIModule>();
                        // When SendEvent is called with a name and arguments, it reuses the same
                        // CommonEvent object, so each inner call overwrites ce. That is why ce
                        // must not be read after this loop starts.
                        for (int j = 0; j < bat.collectAssets.Length; j++)
                        {
                            SendEvent("asset_changed", (AssetType)j, bat.collectAssets[j], Stastics.LevelFinished,mLevelName);
                        }
                        break;
                    case "failed":
                        // Joins the level name and wave, so level "2-3" with wave 0 gives "2-3-0".
                        mMissionId = mLevelName + "-" + mLevelwave;
                        onFailed(mLevelName, "failed");
                        BattleUIModule bat2 = UIModuleMgr.OpenUIModule<BattleUIModule>();
                        for (int j = 0; j < bat2.collectAssets.Length; j++)
                        {
                            SendEvent("asset_changed", (AssetType)j, bat2.collectAssets[j], Stastics.LevelFinished, mLevelName);
                        }
                        break;
                    case "cancel":
                        mMissionId = mLevelName + "-" + mLevelwave;
                        onFailed(mLevelName, "cancel");
                        BattleUIModule bat3 = UIModuleMgr.OpenUIModule<BattleUIModule>();
                        for (int j = 0; j < bat3.collectAssets.Length; j++)
                        {
                            SendEvent("asset_changed", (AssetType)j, bat3.collectAssets[j], Stastics.LevelFinished, mLevelName);
                        }
                        break;
                    default:
                        break;
                }
               
                break;

            case "replay":
                break;

            case "asset_changed":
                    // Expects args[0] to be an AssetType, args[1] an int count, args[2] a Stastics
                    // reason, and args[3] an int whenever the reason is not LevelFinished.
                    var ev = (PlatformGateway.CommonEvent)evt;
                    var asset = (AssetType)ev.args[0];
                    int number = (int)ev.args[1];
                    Stastics reason = (Stastics)ev.args[2];
                   

                    string status = "status";

                    if (reason == Stastics.LevelFinished)
                    {
                        status = mLevelName;
                    }
                    else
                    {
                        // Turns the extra int into the status text, so 12 becomes "12".
                        status = ((int)ev.args[3]) + string.Empty;
                    }

                    OnAssetChangedEvent(AssetNames.Get(asset), number, status);
                break;

        }
    }

    /// <summary>
    /// Picks the suffix from the sign of number, with zero counted as "Add". It sends the absolute
    /// count, so name "X" with -3 becomes event "XUse" with number 3.
    /// </summary>
    public void OnAssetChangedEvent(string eventName, int number,string status)
    {
        if (number >= 0)
        {
            eventName += "Add";
        }
        else
        {
            eventName += "Use";
        }


        // Each call creates a new HashMap with initial capacity 3, so entries never carry over
        // between events.
        javaMap.map = new AndroidJavaObject("java.util.HashMap", 3);
        javaMap.putIn("number", Math.Abs(number));
        javaMap.putIn("status", status);

        OnEvent(eventName, javaMap);

    }

}
