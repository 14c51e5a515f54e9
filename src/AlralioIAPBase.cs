/*
 * Default in-app purchase service for channels without a real store. Init stores the callbacks,
 * product lists and config, binds a scene receiver object and, on first start, replays locally
 * saved purchases. Purchases and consumes go out through the receiver, and results come back into
 * the Msg* methods, which translate channel product ids to game ids before raising callbacks. In
 * sim mode the receiver fakes success after a short delay; otherwise every purchase fails. Product
 * ids are mapped through the config products first, then through the index-parallel itemsMapping
 * array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//IAP功能的默认实现类
public class AlralioIAPBase : IAlralioIAP
{
    protected IAPResultDelegate onPurchaseSucc;
    protected IAPResultDelegate onPurchaseFail;
    protected IAPResultDelegate onConsumeSucc;
    protected IAPResultDelegate onConsumeFail;
    /// <summary>
    /// These start as empty arrays so that lookups work before Init replaces them.
    /// </summary>
    protected string[] items = new string[0];
    protected string[] consumeItems = new string[0];
    /// <summary>
    /// Channel product ids in the same order as items: itemsMapping[i] is the channel id of
    /// items[i].
    /// </summary>
    protected string[] itemsMapping;

    protected bool useLocalPurchaseFile;
    protected string msgReceiverName = "IAPMsgReceiver";

    protected AlralioIAPMsgReceiver msgReceiver;
    protected bool started;
    protected AlralioChlCfg chlCfg;
    protected bool iabSetup;
    protected bool hasConsumeAPI;
    /// <summary>
    /// Game ids of owned non-consumable items, recorded only when useLocalPurchaseFile is set.
    /// </summary>
    private List<string> purchased = new List<string>();
    private string purchaseFilename = "Purchases.PUR";
    private bool simMode;   // used for sim IAP during develop

    public void SetSimMode()
    {
        simMode = true;
    }
    
    public virtual void Init(AlralioChlCfg cfg, AlralioIAPInitParams p)
    {
        onPurchaseSucc = p.onPurchaseSucc;
        onPurchaseFail = p.onPurchaseFail;
        onConsumeSucc = p.onConsumeSucc;
        onConsumeFail = p.onConsumeFail;
        chlCfg = cfg;
        items = p.items;
        consumeItems = p.consumeItems;
        // The receiver is found or created on every Init and rebound to this instance, so the
        // latest Init receives all results.
        msgReceiver = AlralioIAPMsgReceiver.FindOrCreate(this, msgReceiverName);
        // Repeated Init calls refresh callbacks and lists but load the purchase file only once,
        // until Free or an init failure clears started.
        if (!started)
        {
            started = true;
            iabSetup = true;
            // This runs after the callbacks are assigned, because loading replays onPurchaseSucc
            // for each saved item.
            LoadPurchaseFile();
        }
    }

    public virtual void Free()
    {
        started = false;
        iabSetup = false;
    }

    public virtual void Purchase(string id)
    {
        if (simMode)
        {
            Debug.Log("AlralioIAPBase: SimPurchase " + id);
            // In sim mode, an id containing "transid=" is replaced by a fixed product id before
            // the fake purchase is scheduled.
            if (id.Contains("transid="))
            {
                id = "com.ixsarel.spacevs.bill1";
            }
            msgReceiver.SimPurchase(id);
        }
        else
        {
            // No store behind the default channel: every purchase is answered unpaid.
            msgReceiver.PurchaseFail(MapGameToChannel(id));
        }
    }

    public virtual void Restore()
    {
    }

    public virtual void Consume(string id)
    {
        // Outside sim mode nothing happens and no consume callback is raised.
        if (simMode)
        {
            msgReceiver.SimConsume(id);
        }
    }

    public virtual void LoadPurchaseFile()
    {
        if (!useLocalPurchaseFile)
            return;

        // FileMode.Open throws when the file is missing; that and any deserialization error land
        // in the catch, which starts again from an empty purchase list.
        string fullPath = Application.persistentDataPath + "/" + purchaseFilename;
        try
        {
            using (System.IO.Stream dstream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open))
            {
                System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(typeof(List<string>));
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(dstream, settings))
                {
                    purchased = (List<string>)formatter.Deserialize(reader);
                }
                dstream.Close();
            }
        }
        catch
        {
            purchased = new List<string>();
        }

        // Every restored id is reported as a fresh success, so the game grants owned items again
        // at startup.
        foreach (var purchasedItem in purchased)
        {
            if (onPurchaseSucc != null)
                onPurchaseSucc(purchasedItem);
        }
    }

    public virtual void SavePurchaseFile()
    {
        if (!useLocalPurchaseFile)
            return;

        string fullPath = Application.persistentDataPath + "/" + purchaseFilename;
        // Writes the purchased list as XML to the same path LoadPurchaseFile reads, replacing its
        // previous contents.
        System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(typeof(List<string>));
        System.IO.TextWriter file = new System.IO.StreamWriter(fullPath);
        writer.Serialize(file, purchased);
        file.Close();
    }

    public virtual void MsgPurchaseSucc(string id)
    {
        // Incoming ids are channel ids, and every check below uses the mapped game id.
        string gameId = MapChannelToGame(id);
        Debug.Log("AlralioIAP-MsgPurchaseSucc: " + id + ":" + gameId);

        // Consumables are never recorded and never raise purchase success. With a consume API the
        // item is consumed and success arrives later through MsgConsumeSucc; otherwise consume
        // success is reported at once.
        if (consumeItems.Contains(gameId))
        {
            // consume
            if (hasConsumeAPI)
                Consume(gameId);
            else if (onConsumeSucc != null)
                onConsumeSucc(gameId);
            return;
        }

        if (!useLocalPurchaseFile)
        {
            if (onPurchaseSucc != null)
                onPurchaseSucc(gameId);
            return;
        }

        // Repeated successes for an owned item are ignored, so onPurchaseSucc fires once per id
        // while the list is kept.
        if (purchased.Contains(gameId) == false)
        {
            purchased.Add(gameId);
            if (onPurchaseSucc != null)
                onPurchaseSucc(gameId);
        }
    }

    public virtual void MsgPurchaseFail(string id)
    {
        AlralioDebug.Log("AlralioIAP-MsgPurchaseFail: " + id);
        if (onPurchaseFail != null)
            onPurchaseFail(MapChannelToGame(id));
    }

    public virtual void MsgConsumeSucc(string id)
    {
        AlralioDebug.Log("AlralioIAP-MsgConsumeSucc: " + id);
        if (onConsumeSucc != null)
            onConsumeSucc(MapChannelToGame(id));
    }

    public virtual void MsgConsumeFail(string id)
    {
        AlralioDebug.Log("AlralioIAP-MsgConsumeFail: " + id);
        if (onConsumeFail != null)
            onConsumeFail(MapChannelToGame(id));
    }

    public virtual void MsgInitSucc()
    {
        AlralioDebug.Log("AlralioIAP-MsgInitSucc ");
        iabSetup = true;
    }

    public virtual void MsgInitFail(string errorInfo)
    {
        AlralioDebug.Log("AlralioIAP-MsgInitFail: " + errorInfo);
        // Clearing started lets the next Init reload the purchase file.
        iabSetup = false;
        started = false;
    }

    public virtual float GetPrice(string id)
    {
        // Config products take precedence: when that table exists, itemsPrice is never consulted
        // and an unknown id costs 0.
        if (chlCfg.iapProducts != null)
        {
            if (chlCfg.iapProducts.ContainsKey(id))
            {
                return chlCfg.iapProducts[id].price;
            }
        }
        else if (chlCfg.itemsPrice != null)
        {
            // itemsPrice is indexed in parallel with items: items [a, b] with itemsPrice [1.99]
            // give a price of 1.99 and b a price of 0, since index 1 is past the end.
            int idx = System.Array.FindIndex(items, i => i == id);
            if (chlCfg.itemsPrice == null ||
                idx < 0 ||
                idx > chlCfg.itemsPrice.Length - 1)
            {
                return 0f;
            }
            return chlCfg.itemsPrice[idx];
        }
        return 0f;
    }


    public virtual AlralioIAPProductPrice GetProductPrice(string id)
    {
        // An unknown id, or a config without products, returns price 0 with empty symbol and unit
        // strings.
        AlralioIAPProductPrice ppInfo = new AlralioIAPProductPrice { id = id };
        if (chlCfg.iapProducts == null)
            return ppInfo;

        if (chlCfg.iapProducts.ContainsKey(id))
        {
            ppInfo.price = chlCfg.iapProducts[id].price;
            ppInfo.priceSymbol = chlCfg.iapPriceSymbol;
            ppInfo.priceUnitStr = chlCfg.iapPriceUnitStr;
        }

        return ppInfo;
    }

    protected string MapGameToChannel(string gameId)
    {
        // An unknown id passes through unchanged, as does any id when no mapping is set.
        if (chlCfg.iapProducts != null)
        {
            if (chlCfg.iapProducts.ContainsKey(gameId))
                return chlCfg.iapProducts[gameId].payProductId;
            else
                return gameId;
        }

        if (itemsMapping == null || itemsMapping.Length == 0)
            return gameId;

        // Example: items [gold] with itemsMapping [p1] maps gold to p1, and MapChannelToGame maps
        // p1 back to gold.
        int itemIndex = -1;
        for (int i = 0; i < items.Length; i++)
        {
            if (gameId == items[i])
            {
                itemIndex = i;
                break;
            }
        }
        if (itemIndex >= 0)
            return itemsMapping[itemIndex];
        else
            return gameId;

    }

    protected string MapChannelToGame(string channelId)
    {
        if (chlCfg.iapProducts != null)
        {
            // Linear search over the products; if several share a payProductId, the first match
            // wins.
            foreach (var pd in chlCfg.iapProducts.Values)
            {
                if (pd.payProductId == channelId)
                    return pd.id;

            }
            return channelId;
        }

        if (itemsMapping == null || itemsMapping.Length == 0)
            return channelId;

        int itemIndex = -1;
        for (int i = 0; i < itemsMapping.Length; i++)
        {
            if (channelId == itemsMapping[i])
            {
                itemIndex = i;
                break;
            }
        }
        if (itemIndex >= 0)
            return items[itemIndex];
        else
            return channelId;
    }
}
