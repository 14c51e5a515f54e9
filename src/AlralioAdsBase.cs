/*
 * A do-nothing ad provider: every Prepare, Show, Hide, Destroy and SetAdsCheck call is empty and
 * every readiness check returns false, so any caller that checks readiness before showing never
 * shows an ad through it.
 */
using UnityEngine;

//ADS功能的默认实现类
public class AlralioAdsBase : IAlralioAds
{
	public void Free() {}

	/// <summary>
	/// Nothing is stored, so the config, index and callback passed here are dropped.
	/// </summary>
	public void Init(AlralioChlCfg cfg, int index, AlralioAdsCallbackInfo callback) {}

	public void PrepareInterstitial() {}

	public void ShowInterstitial() {}

	public void DestroyInterstitial() {}

	public bool IsInterstitialReady()
	{
		return false;
	}

	public void PrepareBanner() {}

	public void ShowBanner() {}

	public void HideBanner() {}

	public void DestroyBanner() {}

	public bool IsBannerlReady()
	{
		return false;
	}

	public void PrepareRewardedVideo() {}

	public void ShowRewardedVideo() {}

	public void DestroyRewardedVideo() {}

	public bool IsRewardedVideoReady()
	{
		return false;
	}

	public void SetAdsCheck(IsNoAdsDelegate call) {}

	public string GetAdsName()
	{
		return "AlralioAdsBase";
	}
}
