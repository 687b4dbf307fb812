// Stands in for the ads SDK reached as PluginManager.adsPlugin: nothing renders; ShowAd answers the
// receiving GameObject with OnAdsExpanded one frame later and OnAdsCollapsed the frame after.
using System.Collections;
using UnityEngine;

public enum AdType
{
    AD_BANNER,
    AD_INTERSTITIAL,
    AD_REWARDED_VIDEO,
    AD_SUBSCRIBE,
}

public class AdsPlugin
{
    static AdsPluginRunner runner;
    string gameObjectName;

    public void SetGameObjectName(string name)
    {
        gameObjectName = name;
    }

    public void ShowAd(int adType)
    {
        Debug.Log("AdsPlugin.ShowAd " + (AdType)adType);
        if (!runner)
        {
            var go = new GameObject("AdsPluginRunner");
            runner = go.AddComponent<AdsPluginRunner>();
        }
        runner.StartCoroutine(Play(gameObjectName, "{\"ad_type\":" + adType + "}"));
    }

    public void RemoveAd(int adType)
    {
        Debug.Log("AdsPlugin.RemoveAd " + (AdType)adType);
    }

    static IEnumerator Play(string target, string json)
    {
        yield return null;
        Send(target, "OnAdsExpanded", json);
        yield return null;
        Send(target, "OnAdsCollapsed", json);
    }

    static void Send(string target, string method, string json)
    {
        GameObject go = target == null ? null : GameObject.Find(target);
        if (go) go.SendMessage(method, json);
        else Debug.Log("AdsPlugin: no GameObject named '" + target + "' for " + method);
    }
}

// Hidden helper that drives AdsPlugin's frame-by-frame messages.
internal sealed class AdsPluginRunner : MonoBehaviour
{
}
