/*
 * Picks which of several ad providers shows an interstitial or rewarded video and forwards ad,
 * purchase, share and level events to every analytics backend, all through static state. The
 * channel factory builds each backend list from cfg, and each Init method wires delegates that
 * read the static callback fields at call time. AutoAdsInit must run before the other AutoAds
 * methods, and AnalyticsInit before any event is raised, because both lists start null. A show
 * request either walks the ads round-robin from the last one shown or draws one at random by
 * weight. FreeAll releases every backend and nulls it so that the next Init call rebuilds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlralioAppTool
{
	/// <summary>
	/// Index in this list is the ad's slot: the weight arrays, the ready arrays and the index
	/// passed to each ad's Init all use it.
	/// </summary>
	private static List<IAlralioAds> _adsList = null;
	private static AdsCallback_VideoReward _videoRewardCallback = null;
	private static AdsCallback_LoadFail _interstitalLoadFail = null;
	private static AdsCallback_LoadFail _bannerLoadFail = null;
	private static AdsCallback_LoadFail _rewardedVideoLoadFail = null;
	/// <summary>
	/// One weight per ad slot; a value of 0 or below turns that slot off for this ad type. The
	/// array stays null until AutoAdsInit sizes it.
	/// </summary>
	private static float[] adsInterstitialWeight = null;
	private static float[] adsRewardedVideoWeight = null; 
	/// <summary>
	/// When true, the show methods draw an ad at random by weight; when false, they rotate
	/// round-robin through the ads.
	/// </summary>
	private static bool adsWeightRandom = false;
	public static AlralioChlCfg cfg = new AlralioChlCfg();
	public static string defaultNoAdsPrefName = "NoAd";

	/// <summary>
	/// Slot of the last interstitial shown by the round-robin path. The value -1 makes the first
	/// search start at slot 0.
	/// </summary>
	private static int __lastInterstitialShow = -1;
	private static int __lastVideoShow = -1;

	/// <summary>
	/// Must run after AutoAdsInit, because it writes into the weight arrays that AutoAdsInit
	/// allocates. A config value like "1, 0, 2.5" sets the slot weights to 1, 0 and 2.5. An empty
	/// value leaves the defaults unchanged.
	/// </summary>
	public static void AutoAdsApplyFromAppConfig(string paramNameInterstitialWeight = "AdsInterstitialWeight", string paramNameRewardedVideoWeight = "AdsRewardedVideoWeight", string paramNameWeightRandom = "AdsWeightRandom")
	{
		string adsInterstitialWeightString = cfg.GetAppConfig(paramNameInterstitialWeight, string.Empty);
		if (adsInterstitialWeightString != string.Empty)
		{
			string[] strs = adsInterstitialWeightString.Split(new char[] { ',' });
			for (int i = 0; i < strs.Length; i ++)
			{
				string thisAppConfig = strs[i].Trim();
				// The catch swallows both unparsable entries and entries past the last ad slot. A
				// bad entry keeps its previous weight, and extra entries are dropped.
				try
				{
					float v = float.Parse(thisAppConfig);
					
					adsInterstitialWeight[i] = v;
				}
				catch (System.Exception)
				{
					
				}
			}
		}
		
		string adsRewardedVideoWeightString = cfg.GetAppConfig(paramNameRewardedVideoWeight, string.Empty);
		if (adsRewardedVideoWeightString != string.Empty)
		{
			string[] strs = adsRewardedVideoWeightString.Split(new char[] { ',' });
			for (int i = 0; i < strs.Length; i ++)
			{
				string thisAppConfig = strs[i].Trim();
				try
				{
					float v = float.Parse(thisAppConfig);
					adsRewardedVideoWeight[i] = v;
				}
				catch (System.Exception)
				{
					
				}
			}
		}
		
		// Reads the selection mode on every call, so a missing key switches back to round-robin.
		adsWeightRandom = cfg.GetAppConfigBool(paramNameWeightRandom, false);
	}

	/// <summary>
	/// The user callbacks are replaced on every call, but the ad list and its callback object are
	/// built only on the first call. Later calls therefore change behaviour only through the static
	/// fields that the delegates read.
	/// </summary>
	public static void AutoAdsInit(AdsCallback_VideoReward videoRewardCallback, AdsCallback_LoadFail interstitalLoadFail = null, AdsCallback_LoadFail bannerLoadFail = null, AdsCallback_LoadFail rewardedVideoLoadFail = null)
	{
		_interstitalLoadFail = interstitalLoadFail;
		_bannerLoadFail = bannerLoadFail;
		_rewardedVideoLoadFail = rewardedVideoLoadFail;
		_videoRewardCallback = videoRewardCallback;

		if (_adsList == null)
		{
			AlralioAdsCallbackInfo callback = new AlralioAdsCallbackInfo();

			callback.onBannerClick = delegate(string adsName, int index)
			{
				// Each ad event is logged with the slot index as the int value and the ad name as
				// the string value.
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Banner_Click, index, adsName);
			};
			callback.onBannerLoadFail = delegate(string adsName, int index, string errorMsg)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Banner_LoadFail, index, adsName);
				// The user handler receives only the error text; the ad name and slot are reported
				// to analytics only.
				if (_bannerLoadFail != null)
					_bannerLoadFail(errorMsg);		
			};
			callback.onBannerShow = delegate(string adsName, int index)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Banner_Show, index, adsName);
			};
			callback.onInterstitialClick = delegate(string adsName, int index)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Interstitial_Click, index, adsName);
			};
			callback.onInterstitialLoadFail = delegate(string adsName, int index, string errorMsg)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Interstitial_LoadFail, index, adsName);
				if (_interstitalLoadFail != null)
					_interstitalLoadFail(errorMsg);
			};
			callback.onInterstitialShow = delegate(string adsName, int index)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Interstitial_Show, index, adsName);
			};
			callback.onRewardedViedoClick = delegate(string adsName, int index)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_Click, index, adsName);
			};
			callback.onRewardedVideoLoadFail = delegate(string adsName, int index, string errorMsg)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_LoadFail, index, adsName);
				if (_rewardedVideoLoadFail != null)
					_rewardedVideoLoadFail(errorMsg);
			};
			callback.onRewardedVideoShow = delegate(string adsName, int index)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_Show, index, adsName);
			};
			callback.onVideoReward = delegate(string adsName, int index, string type, int amount)
			{
				// The game's reward handler runs before the analytics event is sent.
				if (_videoRewardCallback != null)
					_videoRewardCallback(type, amount);
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_VideoReward, index, adsName);
			};
			callback.onRewardedViedoPlayFail = delegate(string adsName, int index, string errorMsg)
			{
				AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_ShowFail, index, adsName);
			};
            
            // Weights are sized from the created list and reset to 1.0, so every ad starts enabled
            // with equal weight. Any weights set earlier by AutoAdsApplyFromAppConfig are lost
            // here.
            _adsList = AlralioChlFactory.CreateAdsList(cfg);
            adsInterstitialWeight = new float[_adsList.Count];
            adsRewardedVideoWeight = new float[_adsList.Count];
            for (int i = 0; i < _adsList.Count; i ++)
            {
            	adsInterstitialWeight[i] = 1.0f;
            	adsRewardedVideoWeight[i] = 1.0f;
            }
            for (int i = 0; i < _adsList.Count; i++) //设置事件
            {
                _adsList[i].Init(cfg, i, callback);
            }            
		}
	}

	/// <summary>
	/// Passes the same no-ads check to every ad. Needs _adsList, so it must follow AutoAdsInit.
	/// </summary>
	public static void AutoAdsSetAdsCheck(IsNoAdsDelegate call)
	{
		for (int i = 0; i < _adsList.Count; i ++)
		{
			_adsList[i].SetAdsCheck(call);
		}
	}

	/// <summary>
	/// Returns true while the weight array is unallocated, so every slot counts as enabled before
	/// AutoAdsInit sizes it.
	/// </summary>
	private static bool _IsInterstitialEnable(int i)
	{
		if (adsInterstitialWeight == null)
			return true;
		return adsInterstitialWeight[i] > 0.0f;
	}

	private static bool _IsRewardedVideoEnable(int i)
	{
		if (adsRewardedVideoWeight == null)
			return true;
		return adsRewardedVideoWeight[i] > 0.0f;
	}

	/// <summary>
	/// Falls back to a weight of 1.0 when the weight array is unallocated, matching the default
	/// that AutoAdsInit assigns.
	/// </summary>
	private static float _GetInterstitialWeight(int i)
	{
		if (adsInterstitialWeight == null)
			return 1.0f;
		return adsInterstitialWeight[i];
	}

	private static float _GetRewardedVideoWeight(int i)
	{
		if (adsRewardedVideoWeight == null)
			return 1.0f;
		return adsRewardedVideoWeight[i];
	}

	/// <summary>
	/// Only slots with a positive weight are asked to load; disabled slots are never prepared.
	/// </summary>
	public static void AutoAdsPrepareInterstitial()
	{
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsInterstitialEnable(i))
				_adsList[i].PrepareInterstitial();
		}
	}
	public static void AutoAdsPrepareRewardedVideo()
	{
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsRewardedVideoEnable(i))
				_adsList[i].PrepareRewardedVideo();
		}
	}

	/// <summary>
	/// True as soon as any enabled slot reports a loaded interstitial. The order of the list only
	/// affects which check returns first.
	/// </summary>
	public static bool AutoAdsIsInterstitialReady()
	{
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsInterstitialEnable(i) && _adsList[i].IsInterstitialReady())
				return true;
		}
		return false;
	}

	public static bool AutoAdsIsRewardedViedoReady()
	{
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsRewardedVideoEnable(i) && _adsList[i].IsRewardedVideoReady())
				return true;
		}
		return false;
	}

	/// <summary>
	/// The request event is sent before any availability check, so it counts the attempt even when
	/// nothing is shown.
	/// </summary>
	public static void AutoAdsShowInterstitial()
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_Interstitial_Request, 0);
		if (adsWeightRandom)
			_AutoAdsShowInterstitial_WeightRandom();
		else
			_AutoAdsShowInterstitial_Loop();
	}

	public static void AutoAdsShowVideo()
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Ads_RewardedVideo_Request, 0);
		if (adsWeightRandom)
			_AutoAdsShowVedio_WeightRandom();
		else
			_AutoAdsShowVideo_Loop();
	}

	/// <summary>
	/// Marks each slot 1 for ready, 0 for enabled but not loaded, and -1 for disabled. Starting
	/// after the last slot shown, it shows the next ready slot. If none is ready, it shows the next
	/// enabled one anyway. Example: three ads, last shown slot 2, ready {0,1,1}: the search starts
	/// at (2+1)%3=0, skips 0, and shows slot 1.
	/// </summary>
	private static void _AutoAdsShowInterstitial_Loop()
	{
		int[] ready = new int[_adsList.Count];
		string log = string.Empty;
		int readyCount = 0;
		int allCount = _adsList.Count;
		int disableCount = 0;
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsInterstitialEnable(i))
			{
				if (_adsList[i].IsInterstitialReady())
					ready[i] = 1;
				else
					ready[i] = 0;
			}
			else
			{
				ready[i] = -1;
				disableCount ++;
			}
			if (ready[i] == 1)
				readyCount ++;
			log += _adsList[i].GetAdsName() + "=" + ready[i] + "\n";
		}
		// With all slots disabled, nothing is shown and only the log records it.
		if (readyCount == 0)
		{
			if (disableCount == allCount)
			{
				log += "All disable"; 
			}
			else //全循环
			{
				// The search stops after Count+1 steps. The branch is entered only when at least
				// one slot is not -1, so the loop finds one before the counter runs out.
				int safeCounter = _adsList.Count + 1;
				int id = (__lastInterstitialShow + 1) % _adsList.Count;
				while (ready[id] < 0) //寻找第一个不是-1的广告显示
				{
					id = (id + 1) % _adsList.Count;
					if (safeCounter < 0)
						break;
					safeCounter --;
				}
				// The ad is told to load its next interstitial right after showing, so the slot
				// can be ready by the next request.
				_adsList[id].ShowInterstitial();
                _adsList[id].PrepareInterstitial();
				log += _adsList[id].GetAdsName() + " Interstitial Show (L-anyway)";
				// Recording the slot shown makes the next call start one slot later, which rotates
				// the ads.
				__lastInterstitialShow = id;
			}
		}
		else
		{
			int safeCounter = _adsList.Count + 1;
			int id = (__lastInterstitialShow + 1) % _adsList.Count;
			while (ready[id] != 1) //寻找第一个是1的广告
			{
				id = (id + 1) % _adsList.Count;
				if (safeCounter < 0)
					break;
				safeCounter --;
			}
			_adsList[id].ShowInterstitial();
            _adsList[id].PrepareInterstitial();
			log += _adsList[id].GetAdsName() + " Interstitial Show (L-Ready)";
			__lastInterstitialShow = id;
		}
		Debug.Log(log);
	}

	/// <summary>
	/// Ready slots go into allEvents with their weights, and every enabled slot goes into
	/// alwaysEvents. The Get result of either set is used as the slot index. This path never
	/// updates __lastInterstitialShow, so switching back to round-robin resumes from the last
	/// round-robin pick.
	/// </summary>
	private static void _AutoAdsShowInterstitial_WeightRandom()
	{
		int[] ready = new int[_adsList.Count];
		AlralioWeightEvent<int> allEvents = new AlralioWeightEvent<int>();
		AlralioWeightEvent<int> alwaysEvents = new AlralioWeightEvent<int>();
		string log = string.Empty;
		int readyCount = 0;
		int allCount = _adsList.Count;
		int disableCount = 0;
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsInterstitialEnable(i))
			{
				if (_adsList[i].IsInterstitialReady())
				{
					ready[i] = 1;
					allEvents.AddEvent(i, _GetInterstitialWeight(i));
				}
				else
				{
					ready[i] = 0;
				}
				alwaysEvents.AddEvent(i, _GetInterstitialWeight(i));
			}
			else
			{
				ready[i] = -1;
				disableCount ++;
			}
			if (ready[i] == 1)
				readyCount ++;
			log += _adsList[i].GetAdsName() + "=" + ready[i] + "," + _GetInterstitialWeight(i) +  "\n";
		}
		if (readyCount == 0)
		{
			if (disableCount == allCount)
			{
				log += "All disable"; 
			}
			else //永远显示
			{
				// No enabled slot is ready, so a slot is drawn by weight among the enabled ones
				// and shown even though it has not loaded.
				int i = alwaysEvents.Get();
				_adsList[i].ShowInterstitial();
                _adsList[i].PrepareInterstitial();
				log += _adsList[i].GetAdsName() + " Interstitial Show (R-anyway)";
			}
		}
		else
		{
			// The draw covers only ready slots. With weights {1,3} on two ready ads, the second is
			// the heavier entry.
			int i = allEvents.Get();
			_adsList[i].ShowInterstitial();
            _adsList[i].PrepareInterstitial();
			log += _adsList[i].GetAdsName() + " Interstitial Show (R-Ready)";
		}
		Debug.Log(log);
	}

	/// <summary>
	/// Follows the same three-state round-robin as the interstitial version but uses the rewarded
	/// video weights and readiness. It keeps its own last-shown slot, so the two ad types rotate
	/// independently.
	/// </summary>
	private static void _AutoAdsShowVideo_Loop()
	{
		int[] ready = new int[_adsList.Count];
		string log = string.Empty;
		int readyCount = 0;
		int allCount = _adsList.Count;
		int disableCount = 0;
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsRewardedVideoEnable(i))
			{
				if (_adsList[i].IsRewardedVideoReady())
					ready[i] = 1;
				else
					ready[i] = 0;
			}
			else
			{
				ready[i] = -1;
				disableCount ++;
			}
			if (ready[i] == 1)
				readyCount ++;
			log += _adsList[i].GetAdsName() + "=" + ready[i] + "\n";
		}
		if (readyCount == 0)
		{
			if (disableCount == allCount)
			{
				log += "All disable"; 
			}
			else //全循环
			{
				int safeCounter = _adsList.Count + 1;
				int id = (__lastVideoShow + 1) % _adsList.Count;
				while (ready[id] < 0) //寻找第一个不是-1的广告显示
				{
					id = (id + 1) % _adsList.Count;
					if (safeCounter < 0)
						break;
					safeCounter --;
				}
				_adsList[id].ShowRewardedVideo();
                _adsList[id].PrepareRewardedVideo();
				log += _adsList[id].GetAdsName() + " RewardedVideo Show (L-anyway)";
				// Only the round-robin paths update __lastVideoShow.
				__lastVideoShow = id;
			}
		}
		else
		{
			int safeCounter = _adsList.Count + 1;
			int id = (__lastVideoShow + 1) % _adsList.Count;
			while (ready[id] != 1) //寻找第一个是1的广告
			{
				id = (id + 1) % _adsList.Count;
				if (safeCounter < 0)
					break;
				safeCounter --;
			}
			_adsList[id].ShowRewardedVideo();
            _adsList[id].PrepareRewardedVideo();
			log += _adsList[id].GetAdsName() + " RewardedVideo Show (L-Ready)";
			__lastVideoShow = id;
		}
		Debug.Log(log);
	}

	/// <summary>
	/// Follows the interstitial weighted draw with the rewarded video weights. Its fallback shows a
	/// not-yet-loaded video when no enabled slot is ready.
	/// </summary>
	private static void _AutoAdsShowVedio_WeightRandom()
	{
		int[] ready = new int[_adsList.Count];
		AlralioWeightEvent<int> allEvents = new AlralioWeightEvent<int>();
		AlralioWeightEvent<int> alwaysEvents = new AlralioWeightEvent<int>();
		string log = string.Empty;
		int readyCount = 0;
		int allCount = _adsList.Count;
		int disableCount = 0;
		for (int i = 0; i < _adsList.Count; i ++)
		{
			if (_IsRewardedVideoEnable(i))
			{
				if (_adsList[i].IsRewardedVideoReady())
				{
					ready[i] = 1;
					allEvents.AddEvent(i, _GetRewardedVideoWeight(i));
				}
				else
				{
					ready[i] = 0;
				}
				alwaysEvents.AddEvent(i, _GetRewardedVideoWeight(i));
			}
			else
			{
				ready[i] = -1;
				disableCount ++;
			}
			if (ready[i] == 1)
				readyCount ++;
			log += _adsList[i].GetAdsName() + "=" + ready[i] + "," + _GetRewardedVideoWeight(i) + "\n";
		}
		if (readyCount == 0)
		{
			if (disableCount == allCount)
			{
				log += "All disable"; 
			}
			else //永远显示
			{
				int i = alwaysEvents.Get();
				_adsList[i].ShowRewardedVideo();
                _adsList[i].PrepareRewardedVideo();
				log += _adsList[i].GetAdsName() + " Show (R-anyway)";
			}
		}
		else
		{
			int i = allEvents.Get();
			_adsList[i].ShowRewardedVideo();
            _adsList[i].PrepareRewardedVideo();
			log += _adsList[i].GetAdsName() + " Show (R-Ready)";
		}
		Debug.Log(log);
	}

	//--------------------------------------------------
	// Analytics
	//--------------------------------------------------
	private static List<IAlralioAnalytics> _analyticsList = null;
	/// <summary>
	/// The list is created once, but Init runs on every call, so calling this twice initializes
	/// each backend twice with the same index.
	/// </summary>
	public static void AnalyticsInit()
	{
		if (_analyticsList == null)
		{
			_analyticsList = AlralioChlFactory.CreateAnalysis(cfg);
		}
		for (int i = 0; i < _analyticsList.Count; i ++)
		{
			_analyticsList[i].Init(cfg, i);
		}
	}

	private static void _AnalyticsEvent(AlralioAnalyticsServerInterface interfaceType, int valueInt, string valueStr, float valueFloat, Dictionary<string, string> paramsDict)
	{
		_analyticsList.ForEach(a =>
		{
			a.Event(interfaceType, valueInt, valueStr, valueFloat, paramsDict);
		});
	}

	/// <summary>
	/// Extra parameters are read as key/value pairs, so "userLevel", "5" becomes {userLevel: 5}. A
	/// last value without a pair is ignored, and keys must be distinct because Dictionary.Add throws
	/// on duplicates.
	/// </summary>
	private static void AnalyticsEvent(AlralioAnalyticsServerInterface interfaceType, int valueInt, string valueStr = "", float valueFloat = 0.0f, params string[] p)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		// With fewer than two strings, the dictionary stays empty but is still passed to every
		// backend.
		if (p.Length >= 2)
		{
			// The condition i + 1 < p.Length stops before an unpaired last string. Five strings
			// give two pairs.
			for (int i = 0; i + 1 < p.Length; i += 2)
			{
				d.Add(p[i], p[i + 1]);
			}
		}
		// Throws if AnalyticsInit has not created the list, which includes ad callbacks that fire
		// before it.
		_analyticsList.ForEach(a =>
		{
			a.Event(interfaceType, valueInt, valueStr, valueFloat, d);
		});
	}	

	public static void AnalyticsLevelStart(string levelName, int levelId)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_LevelStart, levelId, levelName);
	}

	public static void AnalyticsLevelFinish(string levelName, int levelId)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_LevelFinish, levelId, levelName);
	}

	public static void AnalyticsLevelFinish(string levelName, int levelId, params string[] p)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_LevelFinish, levelId, levelName, 0.0f, p);
	}

	public static void AnalyticsLevelFail(string levelName, int levelId)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_LevelFail, levelId, levelName);
	}
	
	public static void AnalyticsLevelFail(string levelName, int levelId, params string[] p)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_LevelFail, levelId, levelName, 0.0f, p);
	}

	public static void AnalyticsUserInfo(int userLevel)
	{
		// The level is sent only as the "userLevel" extra parameter; the int and string values
		// stay empty.
		AnalyticsEvent(AlralioAnalyticsServerInterface.Statistic_UserInfo, 0, string.Empty, 0, "userLevel", userLevel.ToString());
	}

	/// <summary>
	/// Every use is reported with the count as value and the item name.
	/// </summary>
	public static void AnalyticsItemUse(string itemName, int count = 1)
	{
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_Item_Use, count, itemName);
	}

	//--------------------------------------------------
	// IAP
	//--------------------------------------------------
	private static IAPResultDelegate _purchaseSucc = null;
	private static IAPResultDelegate _purchaseFail = null;
	private static IAPResultDelegate _consumeSucc = null;
	private static IAPResultDelegate _consumeFail = null;
	private static IAlralioIAP iap = null;

	[Obsolete("Use IAPInit instead")]
	public static void InitIAP(string[] items, string[] consumeItems, IAPResultDelegate onPurchaseSucc, IAPResultDelegate onPurchaseFail, IAPResultDelegate onConsumeSucc, IAPResultDelegate onConsumeFail)
	{
		IAPInit(items, consumeItems, onPurchaseSucc, onPurchaseFail, onConsumeSucc, onConsumeFail);
	}

	/// <summary>
	/// The IAP backend is created once, but Init runs with fresh parameters on each call. The
	/// wrapper delegates read the static result fields, so the latest handlers are the ones used.
	/// </summary>
	public static void IAPInit(string[] items, string[] consumeItems, IAPResultDelegate onPurchaseSucc, IAPResultDelegate onPurchaseFail, IAPResultDelegate onConsumeSucc, IAPResultDelegate onConsumeFail)
	{
		_purchaseSucc = onPurchaseSucc;
		_purchaseFail = onPurchaseFail;
		_consumeSucc = onConsumeSucc;
		_consumeFail = onConsumeFail;
		if (iap == null)
		{
			iap = AlralioChlFactory.CreateIAP(cfg);
		}
		AlralioIAPInitParams iapParams = new AlralioIAPInitParams();
		iapParams.items = items;
		iapParams.consumeItems = consumeItems;
		iapParams.onPurchaseSucc = delegate (string id)
		{
			if (_purchaseSucc != null)
				_purchaseSucc(id);
			// Success and failure are reported with 1 as the value, the product id, and the price
			// looked up from the backend at that moment.
			AnalyticsEvent(AlralioAnalyticsServerInterface.Event_PurchaseSuccess, 1, id, IAPGetPrice(id));
		};
		iapParams.onPurchaseFail = delegate (string id)
		{
			if (_purchaseFail != null)
				_purchaseFail(id);
			AnalyticsEvent(AlralioAnalyticsServerInterface.Event_PurchaseFail, 1, id, IAPGetPrice(id));
		};
		// Consume results go to the game only; no analytics event is sent for them.
		iapParams.onConsumeSucc = delegate (string id)
		{
			if (_consumeSucc != null)
				_consumeSucc(id);
		};
		iapParams.onConsumeFail = delegate (string id)
		{
			if (_consumeFail != null)
				_consumeFail(id);
		};
		iap.Init(cfg, iapParams);
	}

	/// <summary>
	/// Requires IAPInit first, since iap is null until then. The request event is sent after
	/// Purchase returns, so a synchronous purchase callback may be logged before the request.
	/// </summary>
	public static void IAPPurchase(string id)
	{
		iap.Purchase(id);
		AnalyticsEvent(AlralioAnalyticsServerInterface.Event_PurchaseRequest, 1, id, IAPGetPrice(id));
	}

	public static float IAPGetPrice(string id)
	{
		return iap.GetPrice(id);
	}
	
	public static AlralioIAPProductPrice IAPGetProductPrice(string id)
	{
		return iap.GetProductPrice(id);
	}
	
	public static void IAPRestore()
	{
		iap.Restore();
	}

	//--------------------------------------------------
	// Share
	//--------------------------------------------------
	public static IAlralioShare share = null;
	/// <summary>
	/// The game's handlers are passed straight to the backend with no analytics wrapper. The
	/// backend is created once and re-initialized on each call.
	/// </summary>
	public static void InitShare(ShareResultDelegate onShareSucc, ShareResultDelegate onShareFail)
	{
		AlralioShareInitParams p = new AlralioShareInitParams();
		p.onShareSucc = onShareSucc;
		p.onShareFail = onShareFail;
		if (share == null)
		{
			share = AlralioChlFactory.CreateShare(cfg);
		}
		share.Init(cfg, p);
	}

	
	//--------------------------------------------------
	// System Utils
	//--------------------------------------------------
	public static IAlralioSystemUtils systemUtils = null;
	public static void InitSystemUtils()
	{
		if (systemUtils == null)
		{
			systemUtils = AlralioChlFactory.CreateSystemUtils(cfg);
		}
		systemUtils.Init(cfg);
	}


	//--------------------------------------------------
	// Other
	//--------------------------------------------------
	public static void FreeAll()
	{
		if (_adsList != null)
		{
			_adsList.ForEach(ads => ads.Free());
			_adsList.Clear();
			_adsList = null;
		}

		if (iap != null)
		{
			iap.Free();
			iap = null;
		}
		if (_analyticsList != null)
		{
			_analyticsList.ForEach(a => a.Free());
			_analyticsList.Clear();
			_analyticsList = null;
		}
		if (share != null)
		{
			share.Free();
			share = null;
		}
		if (systemUtils != null)
		{
			systemUtils.Free();
			systemUtils = null;
		}
	}

	public static void OpenAppRatePage()
	{
		// The page opened is whatever appUrl the channel config holds; it is also written to the
		// log.
		string appUrl = cfg.appUrl;
		Debug.Log(appUrl);
		Application.OpenURL(appUrl);
	}

	/// <summary>
	/// Only a stored value of exactly 1 counts as no-ads. A missing key reads as 0.
	/// </summary>
	public static bool DefaultNoAdsCheck()
	{
		return PlayerPrefs.GetInt(defaultNoAdsPrefName, 0) == 1;
	}

	/// <summary>
	/// Lists each weight array and the selection mode for logging. It needs AutoAdsInit first,
	/// because it reads the lengths of both arrays.
	/// </summary>
	public static string AutoAdsConfigDebug()
	{
		string str = string.Empty;
		str += "adsInterstitialWeight={ ";
		for (int i = 0; i < adsInterstitialWeight.Length; i ++)
		{
			str += adsInterstitialWeight[i].ToString() + " ";
		}
		str += "}\n";
		str += "adsRewardedVideoWeight={ ";
		for (int i = 0; i < adsRewardedVideoWeight.Length; i ++)
		{
			str += adsRewardedVideoWeight[i].ToString() + " ";
		}
		str += "}\n";
		str += "adsWeightRandom=" + adsWeightRandom.ToString() + "\n";
		return str;
	}
}
