/*
 * Lists the analytics event kinds (level, purchase, per-format ad and item-use events, plus
 * single-metric statistics) and the backend contract that records them. A backend is set up with
 * Init from a config and an index and released with Free. Event takes one of those kinds with an
 * int value. The string, float and key/value extras are optional and default to an empty string,
 * zero and null.
 */
using System.Collections.Generic;

/** 数据统计服务器接口类型 */

public enum AlralioAnalyticsServerInterface
{
    /** 通关相关事件 */
    Event_LevelStart,
    Event_LevelFinish,
    Event_LevelFail,

    /** 内购相关事件 */
    Event_PurchaseRequest,
    Event_PurchaseSuccess,
    Event_PurchaseFail,

    /** 广告相关事件 */
    Event_Ads_Banner_Request,
    Event_Ads_Banner_Show,
    Event_Ads_Banner_Click,
    Event_Ads_Banner_LoadFail,

    Event_Ads_Interstitial_Request,
    Event_Ads_Interstitial_Show,
    Event_Ads_Interstitial_Click,
    Event_Ads_Interstitial_LoadFail,

    Event_Ads_RewardedVideo_Request,
    Event_Ads_RewardedVideo_Show,
    Event_Ads_RewardedVideo_Click,
    Event_Ads_RewardedVideo_LoadFail,
    Event_Ads_RewardedVideo_VideoReward,
    Event_Ads_RewardedVideo_ShowFail,

    /** 道具使用 */
    Event_Item_Use,

    /** 统计信息，单一指标事件 */
    Statistic_AdsShow,
    Statistic_LevelPlay,
    Statistic_UserInfo,
}

public interface IAlralioAnalytics
{
    void Free ();
    void Init (AlralioChlCfg cfg, int index);
    void Event (AlralioAnalyticsServerInterface interfaceType, int valueInt, string valueStr = "", float valueFloat = 0,
                Dictionary<string, string> paramsDict = null);
}
