using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class AppleIAP : GameModule
{
    #region Plugin Interface

#if UNITY_IOS
    [DllImport("__Internal")]
    private static extern void InitIAPManager();

    [DllImport("__Internal")]
    private static extern bool IsProductAvailable();

    [DllImport("__Internal")]
    private static extern void RequstProductInfo(string s);

    [DllImport("__Internal")]
    private static extern void BuyProduct(string s);
#endif

    #endregion Plugin Interface

    #region Messages

    #region Nested Type

    private enum PayCode
    {
        Unknown,
        ClientInvalid,
        PaymentCancelled,
        PaymentInvalid,
        PaymentNotAllowed,
        StoreProductNotAvailable,
        CloudServicePermissionDenied,
        CloudServiceNetworkConnectionFailed,
        CloudServiceRevoked,
        PaySuccessed
    }

    #endregion Nested Type

    public void Pay(string s, Action<bool, string> cb)
    {
#if UNITY_EDITOR
        cb(true, Enum.GetName(typeof(PayCode), PayCode.PaySuccessed));
#elif UNITY_IOS
        if (IsProductAvailable())
        {
            curPay = cb;

            BuyProduct(s);
        }
        else
        {
            cb.Invoke(false, Enum.GetName(typeof(PayCode), PayCode.PaymentInvalid));
        }
#else
        cb(false, "no support");
#endif
    }

    private void OnPayFailed(string payCode)
    {
        Debug.Log("ios pay failed: " + payCode);
        if (curPay != null)
        {
            var cb = curPay;
            curPay = null;

            cb(false, payCode);
        }
    }

    private void OnPaySuccessed(string pId)
    {
        Debug.Log("ios pay Successed: " + pId);
        if (curPay != null)
        {
            var cb = curPay;
            curPay = null;

            cb(true, Enum.GetName(typeof(PayCode), PayCode.PaySuccessed));
        }
    }

    private Action<bool, string> curPay;

    public override void OnModuleInit(GameManager mgr)
    {
#if UNITY_IOS
        InitIAPManager();
#endif
    }

    #endregion Messages
}
