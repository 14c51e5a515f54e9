/*
 * Scene object that carries IAP results into an AlralioIAPBase: each public method forwards a
 * product id to the matching Msg* handler of the bound iap. It also fakes store replies for sim
 * mode, using timers counted down in Update.
 */
using UnityEngine;

public class AlralioIAPMsgReceiver : MonoBehaviour
{
    /// <summary>
    /// An existing object with that name is reused and rebound, so there is one receiver per name.
    /// A new one survives scene loads through DontDestroyOnLoad.
    /// </summary>
    static public AlralioIAPMsgReceiver FindOrCreate(AlralioIAPBase iap, string name = "IAPMsgReceiver")
    {
        GameObject receiver = GameObject.Find(name);
        if (receiver)
        {
            receiver.GetComponent<AlralioIAPMsgReceiver>().iap = iap;
            return receiver.GetComponent<AlralioIAPMsgReceiver>();
        }

        receiver = new GameObject(name);
        DontDestroyOnLoad(receiver);
        receiver.AddComponent<AlralioIAPMsgReceiver>();
        receiver.GetComponent<AlralioIAPMsgReceiver>().iap = iap;

        return receiver.GetComponent<AlralioIAPMsgReceiver>();
    }


    public AlralioIAPBase iap;
    public void PurchaseSucc(string id)
    {
        iap.MsgPurchaseSucc(id);
    }

    public void PurchaseFail(string id)
    {
        iap.MsgPurchaseFail(id);
    }

    public void ConsumeSucc(string id)
    {
        iap.MsgConsumeSucc(id);
    }

    public void ConsumeFail(string id)
    {
        iap.MsgConsumeFail(id);
    }

    public void InitFinished()
    {
        iap.MsgInitSucc();
    }

    public void InitFail(string message)
    {
        iap.MsgInitFail(message);
    }

    /// <summary>
    /// A timer above zero means a reply is pending. Update counts it down with unscaled time, so a
    /// zero time scale does not stall it, and fires the reply once when it reaches zero.
    /// </summary>
    private float __timer;
    private float __consumeTimer;
    private string __id = string.Empty;
    private string __consumeId = string.Empty;

    void Update()
    {
        if (__timer > 0f)
        {
            __timer -= Time.unscaledDeltaTime;
            if (__timer <= 0f)
            {
                __timer = 0f;
                PurchaseSucc(__id);
            }
        }

        if (__consumeTimer > 0f)
        {
            __consumeTimer -= Time.unscaledDeltaTime;
            if (__consumeTimer <= 0f)
            {
                __consumeTimer = 0f;
                ConsumeSucc(__consumeId);
            }
        }
    }

    /// <summary>
    /// A second call before the reply replaces the pending id and restarts the delay, so only the
    /// last id is reported; SimConsume behaves the same way with half a second.
    /// </summary>
    public void SimPurchase(string productID)
    {
        __id = productID;
        __timer = 1f;
    }

    public void SimConsume(string productID)
    {
        __consumeId = productID;
        __consumeTimer = 0.5f;
    }
}
