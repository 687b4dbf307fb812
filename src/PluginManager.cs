/*
 * Lives on the Global object. Keeps netAvailable current from Application.internetReachability and
 * calls the registered network callbacks with a message when the state changes. Holds the ads SDK
 * object that PopupManager and SubscribeManager call.
 */
using System;
using UnityEngine;

public class PluginManager : MonoBehaviour
{
    public static PluginManager Instance = null;
    public static bool netAvailable = true;

    public AdsPlugin adsPlugin;

    NetworkReachability reachability;
    Action<string> networkCheckCallBack;

    void Awake()
    {
        Instance = this;
        adsPlugin = new AdsPlugin();
        reachability = Application.internetReachability;
        netAvailable = reachability != NetworkReachability.NotReachable;
    }

    public void AddNetworkCheckCallBack(Action<string> callback)
    {
        networkCheckCallBack += callback;
    }

    void Update()
    {
        if (reachability != Application.internetReachability)
        {
            reachability = Application.internetReachability;
            netAvailable = reachability != NetworkReachability.NotReachable;
            if (networkCheckCallBack != null)
                networkCheckCallBack(reachability.ToString());
        }
    }
}
