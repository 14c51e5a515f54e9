#region

using GoogleMobileAds.Api;
using UnityEngine;

#endregion

/** 查询是否去广告的代理接口 */
public delegate bool IsNoAdsDelegate ();
