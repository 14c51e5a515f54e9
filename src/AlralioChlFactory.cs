/*
 * Builds the channel's service objects from type names held in an AlralioChlCfg, creating each one
 * by reflection with its parameterless constructor. When a type cannot be resolved or created,
 * each creator falls back to a do-nothing base implementation, so callers always receive usable
 * objects. The list creators return one entry for every configured name, whether reflection
 * succeeded or not.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlralioChlFactory
{
    public static List<IAlralioAds> CreateAdsList(AlralioChlCfg cfg)
    {
        try
        {
            List<IAlralioAds> adsList = new List<IAlralioAds>();
            for (int ic = 0; ic < cfg.adsClassNameList.Count; ++ic)
            {
                // Type.GetType returns null for an unknown name, which makes CreateInstance throw
                // and sends control to the catch block. A type that does not implement the
                // interface fails at the cast in the same way.
                adsList.Add((IAlralioAds)System.Activator.CreateInstance(System.Type.GetType(cfg.adsClassNameList[ic])));
            }
            return adsList;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            // The whole list is rebuilt from stubs, so one bad name also discards entries already
            // created: names [A, B] with B unresolvable give two AlralioAdsBase objects.
            List<IAlralioAds> adsList = new List<IAlralioAds>();
            for (int ic = 0; ic < cfg.adsClassNameList.Count; ++ic)
            {
                Debug.LogError(cfg.adsClassNameList[ic] + " not created");
                adsList.Add(new AlralioAdsBase());
            }
            return adsList;
        }
    }
    public static List<IAlralioAnalytics> CreateAnalysis(AlralioChlCfg cfg)
    {
        try
        {
            List<IAlralioAnalytics> analyticsList = new List<IAlralioAnalytics>();
            for (int ic = 0; ic < cfg.analyticsClassNameList.Count; ++ic)
            {
                analyticsList.Add((IAlralioAnalytics)System.Activator.CreateInstance(System.Type.GetType(cfg.analyticsClassNameList[ic])));
            }
            return analyticsList;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            // Same all-or-nothing fallback as the ads list, using AlralioAnalyticsBase stubs
            // instead.
            List<IAlralioAnalytics> analyticsList = new List<IAlralioAnalytics>();
            for (int ic = 0; ic < cfg.analyticsClassNameList.Count; ++ic)
            {
                Debug.LogError(cfg.analyticsClassNameList[ic] + " not created");
                analyticsList.Add(new AlralioAnalyticsBase());
            }
            return analyticsList;
        }
    }
    public static IAlralioIAP CreateIAP(AlralioChlCfg cfg)
    {
        try
        {
            return (IAlralioIAP)System.Activator.CreateInstance(System.Type.GetType(cfg.iapClassName));
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            return new AlralioIAPBase();
        }
    }
    public static IAlralioShare CreateShare(AlralioChlCfg cfg)
    {
        try
        {
            return (IAlralioShare)System.Activator.CreateInstance(System.Type.GetType(cfg.shareClassName));
        }
        catch (System.Exception)
        {
            // Unlike the IAP creator, failures here are not logged.
            return new AlralioShareBase();
        }
    }

    public static IAlralioSystemUtils CreateSystemUtils(AlralioChlCfg cfg)
    {
        try
        {
            return (IAlralioSystemUtils)System.Activator.CreateInstance(System.Type.GetType(cfg.systemUtilsClassName));
        }
        catch (System.Exception)
        {
            return new AlralioSystemUtilsBase();
        }
    }

}
