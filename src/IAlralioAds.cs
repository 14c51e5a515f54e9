/*
 * Contract every ad backend implements. After Init with a config, index and callback info, each
 * format (interstitial, banner, rewarded video) offers prepare, ready-check, show and destroy
 * calls. SetAdsCheck supplies the delegate the backend can ask whether ads are switched off.
 */
#region

using GoogleMobileAds.Api;
using UnityEngine;

#endregion

public interface IAlralioAds
{
	void Free ();
	void Init (AlralioChlCfg cfg, int index, AlralioAdsCallbackInfo callback);

	#region Interstitial 插屏广告

	void PrepareInterstitial ();

	/** 必须提前调用PrepareInterstitial接口，否则无效 */

	void ShowInterstitial ();

	void DestroyInterstitial ();
	bool IsInterstitialReady ();

	#endregion

	#region Banner 横幅广告

	void PrepareBanner ();
	void ShowBanner ();
	void HideBanner ();
	void DestroyBanner ();
	bool IsBannerlReady ();

	#endregion

	#region RewardedVideo 视频奖励广告

	void PrepareRewardedVideo ();
	void ShowRewardedVideo ();
	void DestroyRewardedVideo ();

	bool IsRewardedVideoReady ();

	#endregion

	/** 设置是否去广告 */

	void SetAdsCheck (IsNoAdsDelegate call);

	string GetAdsName ();
}
