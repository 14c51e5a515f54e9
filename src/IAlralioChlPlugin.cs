/*
 * Plain holders passed between game code and channel services: the IAP and share callbacks with
 * product lists for Init, and a product price record.
 */
using UnityEngine;

public class AlralioIAPInitParams
{
    public IAPResultDelegate onPurchaseSucc;
    public IAPResultDelegate onPurchaseFail;
    public IAPResultDelegate onConsumeSucc;
    public IAPResultDelegate onConsumeFail;

    public string[] items;
    public string[] consumeItems;
}

public class AlralioShareInitParams
{
    public ShareResultDelegate onShareSucc;
    public ShareResultDelegate onShareFail;
}


public class AlralioIAPProductPrice
{
    public string id;
    public float price;
    public string priceSymbol = string.Empty;
    public string priceUnitStr = string.Empty;
}
