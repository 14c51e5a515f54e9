/*
 * Drives the shop panel, whose whole display is rebuilt from PlayerPrefs by SetState. SetState
 * runs on every OnEnable and after each successful purchase or consume. Purchase buttons only
 * start an IAP request. The product takes effect later in OnPurchaseSucc (the no-ads upgrade) or
 * OnConsumeSucc (the respawn and slow-down counts), which are registered through InitIAP. The
 * no-ads upgrade writes several unlock flags at once in SetPurchaseVerPro. Failure callbacks
 * change nothing, so the stored counts stay as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopMenu : MonoBehaviour
{
    /// <summary>
    /// SetState reads and writes the label of this button and of ProVerBuyButton through child 0's
    /// Text component, so each must keep its Text as its first child.
    /// </summary>
    public GameObject BuyTestButton;
    public GameObject ProVerBuyButton;
    public Text ProVerBuyDesc;
    /// <summary>
    /// SetState expects child 1 of this transform to hold three star Images and child 2 a Text for
    /// the best test record.
    /// </summary>
    public Transform level;
    public Sprite starSprite;
    public Sprite starSpriteEmpty;
    public Text respawnCountText;
    public Text slowDownCountText;
    public Text respawnDescText;
    public Text slowDownDescText;
    public Image proVerImage;

    /** 0=未开启测试，1=测试完毕未购买，2=已购买 */
    int state;

    /// <summary>
    /// Static so it can be called without a shop instance. It writes NoAd=1 and FreeLevelUnlock=1,
    /// sets RankUnlock to seven '1' characters, and unlocks the NoAd achievement. Other screens
    /// reflect this only once their own state setters run, as OnPurchaseSucc does.
    /// </summary>
    public static void SetPurchaseVerPro()
    {
        PlayerPrefs.SetInt("NoAd", 1);
        PlayerPrefs.SetInt("FreeLevelUnlock", 1);
        PlayerPrefs.SetString("RankUnlock", "1111111");
        Achivement.Unlock(AchivementType.NoAd);
    }

    /// <summary>
    /// Registers the four result handlers, in order: purchase success, purchase fail, consume
    /// success, consume fail. The shared IAP helper is also given the item and consumable lists
    /// from Config.
    /// </summary>
    public void InitIAP()
    {
        AlralioAppTool.IAPInit(Config.items, Config.consumeItems,
            new IAPResultDelegate (OnPurchaseSucc),  // 购买成功
            new IAPResultDelegate (OnPurchaseFail),  // 购买失败
            new IAPResultDelegate (OnConsumeSucc),  // 消费成功
            new IAPResultDelegate (OnConsumeFail)); // 消费失败
    }

    /// <summary>
    /// Rewrites the localized descriptions so "x3" reads "x30" and "x5" reads "x50". These match
    /// the +30 respawn and +50 slow-down grants in OnConsumeSucc.
    /// </summary>
    public void InitProductionCount()
    {
        respawnDescText.text = Lang.Get("UI_ShopRespawnDesc").Replace("x3", "x" + 30);
        slowDownDescText.text = Lang.Get("UI_ShopSlowDownDesc").Replace("x5", "x" + 50);
    }

    /// <summary>
    /// Recomputes the panel from PlayerPrefs. BuyNoAdTestStar is the test star count,
    /// BuyNoAdTestRecord the best record, and NoAd the purchase flag.
    /// </summary>
    public void SetState()
    {
        int test = PlayerPrefs.GetInt("BuyNoAdTestStar", 0);
        int record = PlayerPrefs.GetInt("BuyNoAdTestRecord", 0);
        // Purchase wins over test progress. NoAd=1 gives state 2 whatever the test result is. With
        // no purchase, test=2 gives state 1 and test=0 gives state 0.
        if (PlayerPrefs.GetInt("NoAd", 0) == 1)
        {
            state = 2;
        }
        else if (test >= 1)
        {
            state = 1;
        }
        else
        {
            state = 0;
        }

        // This default label is overwritten by every branch below for states 0, 1 and 2, so it
        // only remains if state holds another value.
        if (test >= 3)
        {
            BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopTestFinish");
        }
        else
        {
            BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuyTest");
        }

        // Both branches treat states 2 and 1 the same way. In state 0, with the purchase test
        // enabled, the buy button stays disabled until the test is taken. With the test disabled,
        // buying is allowed at once and the UI_ShopTestNoPass note is shown.
        if (MenuMain.enablePurchaseTest)
        {
            if (state == 2)
            {
                BuyTestButton.GetComponent<Button>().interactable = true;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopTestFinish");
                ProVerBuyButton.GetComponent<Button>().interactable = false;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorDisable;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuyFinish");
                ProVerBuyDesc.text = string.Empty;
                proVerImage.color = MenuMain.inst.colorHighlight;
            }
            else if (state == 1)
            {
                BuyTestButton.GetComponent<Button>().interactable = false;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorDisable;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopTestFinish");
                ProVerBuyButton.GetComponent<Button>().interactable = true;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuy");
                ProVerBuyDesc.text = string.Empty;
                proVerImage.color = MenuMain.inst.colorDisable;
            }
            else if (state == 0)
            {
                BuyTestButton.GetComponent<Button>().interactable = true;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuyTest");
                ProVerBuyButton.GetComponent<Button>().interactable = false;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorDisable;
                // In this state 0 branch ProVerBuyDesc is left as it was, unlike every other
                // branch.
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuy");
                proVerImage.color = MenuMain.inst.colorDisable;
            }
        }
        else
        {
            if (state == 2)
            {
                BuyTestButton.GetComponent<Button>().interactable = true;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopTestFinish");
                ProVerBuyButton.GetComponent<Button>().interactable = false;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorDisable;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuyFinish");
                ProVerBuyDesc.text = string.Empty;
                proVerImage.color = MenuMain.inst.colorHighlight;
            }
            else if (state == 1)
            {
                BuyTestButton.GetComponent<Button>().interactable = false;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorDisable;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopTestFinish");
                ProVerBuyButton.GetComponent<Button>().interactable = true;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuy");
                ProVerBuyDesc.text = string.Empty;
                proVerImage.color = MenuMain.inst.colorDisable;
            }
            else if (state == 0)
            {
                BuyTestButton.GetComponent<Button>().interactable = true;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                BuyTestButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuyTest");
                ProVerBuyButton.GetComponent<Button>().interactable = true;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().color = MenuMain.inst.colorActive;
                ProVerBuyButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Get("UI_ShopBuy");
                ProVerBuyDesc.text = Lang.Get("UI_ShopTestNoPass");
                proVerImage.color = MenuMain.inst.colorDisable;
            }
        }

        // Stars are filled up to the test count, capped at three, and the rest shown empty. For
        // example, test=2 fills stars 0 and 1 and empties star 2, while test=5 fills all three.
        // With test at zero or below, all three are empty.
        if (test > 0)
        {
            int i = 0;
            for (; i < Mathf.Min(test, 3); i++)
            {
                level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSprite;
            }
            for (; i < 3; i++)
            {
                level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSpriteEmpty;
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSpriteEmpty;
            }
        }

        // A record of zero or less counts as no record and shows "--".
        if (record > 0)
        {
            level.GetChild(2).GetComponent<Text>().text = record.ToString();
        }
        else
        {
            level.GetChild(2).GetComponent<Text>().text = "--";
        }

        // Both counts read 0 when the key has never been written.
        respawnCountText.text = PlayerPrefs.GetInt("Respawn").ToString();
        slowDownCountText.text = PlayerPrefs.GetInt("SlowDown").ToString();
    }

    /// <summary>
    /// Refreshes the panel each time the shop is shown, so changes made elsewhere (such as the
    /// daily sign-in grant) appear on opening.
    /// </summary>
    void OnEnable()
    {
        SetState();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Requests the no-ads product only when purchases are enabled and NoAd is still 0. The click
    /// sound plays even when the request is skipped.
    /// </summary>
    public void OnClickPurchaseProVer()
    {
        SoundCtrl.instance.PlayButtonClick();
        if (MenuMain.enablePurchase == false)
        {
            return;
        }

        if (PlayerPrefs.GetInt("NoAd", 0) == 0)
        {
            AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.noad");
        }
    }

    /// <summary>
    /// Stores LevelMode 3 before LoadGame, so the preference is already set when the game scene is
    /// loaded.
    /// </summary>
    public void OnClickProVerTest()
    {
        SoundCtrl.instance.PlayButtonClick();

        PlayerPrefs.SetInt("LevelMode", 3);

        MenuMain.inst.LoadGame();
    }

    /// <summary>
    /// Starts the slow-down purchase. The +50 grant is applied only when the consume-success
    /// callback reports this product.
    /// </summary>
    public void OnClickPurchaseSlowDown()
    {
        SoundCtrl.instance.PlayButtonClick();
        if (MenuMain.enablePurchase == false)
        {
            return;
        }
        AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.slowdown");
    }

    public void OnClickRespawn()
    {
        SoundCtrl.instance.PlayButtonClick();
        if (MenuMain.enablePurchase == false)
        {
            return;
        }
        AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.respawn");
    }

    /// <summary>
    /// Starts the gift pack purchase. Its +7 respawn and +7 slow-down grant happens in
    /// OnConsumeSucc.
    /// </summary>
    public void OnClickGiftPack()
    {
        SoundCtrl.instance.PlayButtonClick();
        if (MenuMain.enablePurchase == false)
        {
            return;
        }

        AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.giftpack");
    }

    /// <summary>
    /// Only the no-ads product acts on purchase success. It writes the unlock flags, refreshes this
    /// panel, then refreshes the level-select, hard-mode and free-level states on the main menu so
    /// they pick up the new flags. Consumable products are credited on consume success instead.
    /// </summary>
    void OnPurchaseSucc(string productId)
    {
        if (productId == "com.ixsarel.brainsplit.noad")
        {
            SetPurchaseVerPro();
            SetState();
            MenuMain.inst.SetLevelSelectState();
            MenuMain.inst.SetHardModeState();
            MenuMain.inst.SetFreeLevelModeState();
        }
    }

    void OnPurchaseFail(string productId)
    {
    }

    /// <summary>
    /// Adds the granted amount to the stored count and redraws. For example, Respawn 2 becomes 32
    /// after a respawn consume, and SlowDown 2 becomes 52 after a slow-down consume. Product IDs
    /// not listed here are ignored.
    /// </summary>
    void OnConsumeSucc(string productId)
    {
        if (productId == "com.ixsarel.brainsplit.slowdown")
        {
            int slowDown = PlayerPrefs.GetInt("SlowDown", 0);
            slowDown += 50;
            PlayerPrefs.SetInt("SlowDown", slowDown);
            SetState();
        }
        else if (productId == "com.ixsarel.brainsplit.respawn")
        {
            int respawn = PlayerPrefs.GetInt("Respawn", 0);
            respawn += 30;
            PlayerPrefs.SetInt("Respawn", respawn);
            SetState();
        }
        else if (productId == "com.ixsarel.brainsplit.giftpack")
        {
            // The gift pack adds 7 to Respawn and then 7 to SlowDown. The local variable holds
            // each count in turn.
            int slowDown = PlayerPrefs.GetInt("Respawn", 0);
            slowDown += 7;
            PlayerPrefs.SetInt("Respawn", slowDown);

            slowDown = PlayerPrefs.GetInt("SlowDown", 0);
            slowDown += 7;
            PlayerPrefs.SetInt("SlowDown", slowDown);
            SetState();
        }
    }

    void OnConsumeFail(string productId)
    {
    }
}
