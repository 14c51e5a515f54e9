/// <summary>
/// Bundle of ad event callbacks for interstitial, banner and rewarded video, with one delegate per
/// ad format and event kind. Only rewarded video has a play-failure callback and a reward callback.
/// Every field is public and stays null until assigned.
/// </summary>
public class AlralioAdsCallbackInfo
{
    public AdsEvent_Loaded   onInterstitialLoaded;
    public AdsEvent_Loaded   onBannerLoaded;
    public AdsEvent_Loaded   onRewardedVideoLoaded;


    public AdsEvent_LoadFail onInterstitialLoadFail;
    public AdsEvent_LoadFail onBannerLoadFail;
    public AdsEvent_LoadFail onRewardedVideoLoadFail;
    public AdsEvent_PlayFail onRewardedViedoPlayFail;

    public AdsEvent_Show     onInterstitialShow;
    public AdsEvent_Show     onBannerShow;
    public AdsEvent_Show     onRewardedVideoShow;

    public AdsEvent_Click    onInterstitialClick;
    public AdsEvent_Click    onBannerClick;
    public AdsEvent_Click    onRewardedViedoClick;    

    public AdsEvent_VideoReward onVideoReward;
}
