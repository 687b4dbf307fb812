/*
 * Tracks the subscription state through the Android activity. Awake reads the local receipt check.
 * Subscribe and Restore forward requests to Java only when the network is available. OnSubscribe
 * maps reply strings onto the cached flag, package unlocks and dialogs, and IsSubscribed returns
 * that cached flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscribeManager : MonoBehaviour
{
    public static SubscribeManager Instance
    {
        get
        {
            return instance;
        }
    }

    static SubscribeManager instance = null;
    AndroidJavaClass player;
    AndroidJavaObject obj;
    
    bool isSubscribe = false;

    private void Awake()
    {
        instance = this;
        // AndroidJavaClass works only in an Android player, and the current activity must provide
        // vaildateLocalReceipt, subscribe and restore.
        player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        obj = player.GetStatic<AndroidJavaObject>("currentActivity");
        instance.isSubscribe = obj.Call<bool>("vaildateLocalReceipt");
    }

    public void Subscribe(int index)
    {
        if (!PluginManager.netAvailable)
        {
            DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
            return;
        }

        obj.Call("subscribe", index);
    }

    public void Restore()
    {
        if (!PluginManager.netAvailable)
        {
            DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
            return;
        }

        obj.Call("restore");
    }

    public bool IsSubscribed(bool request = false)
    {
        return isSubscribe;
    }

	public void OnSubscribe(string message)
	{
		Debug.Log("subscribe message: " + message);
        // The two success replies and a successful restore mark the user subscribed. A restore
        // error or no subscription clears the flag and asks packages to re-render. Purchasing and
        // any other text only show a dialog.
        if (message == "has subscribed") {
            Subscribed();
        } else if (message == "subscribe successd") {
            Subscribed();
        }  else if (message == "restore successd") {
            Subscribed();
            DialogManager.Instance.Show (string.Empty, "Restore successful", null);
        }  else if (message == "restore error") {
            isSubscribe = false;
            Messenger.DispatchEvent ("PackageRender");
            DialogManager.Instance.Show (string.Empty, "No active subscription.", null);
        }  else if (message == "no subscribed") {
            isSubscribe = false;
			Messenger.DispatchEvent ("PackageRender");
        } else if (message == "Purchasing") {
            DialogManager.Instance.Show (string.Empty, "Another Trading is already ongoing, wait a moment please.", null);
        } else {
            DialogManager.Instance.Show (string.Empty, message, null);
        }
    }

    private void Subscribed()
    {
        // The flag guard makes the unlock, both events and the ad removal run only when the state
        // changes to subscribed, not on every repeated success reply.
        if (!isSubscribe)
        {
            isSubscribe = true;
            Packages.Instance.UnlockAll();
            Messenger.DispatchEvent("PackageRender");
            Messenger.DispatchEvent("CloseSub");
            PluginManager.Instance.adsPlugin.RemoveAd((int)AdType.AD_SUBSCRIBE);
        }
    }
}
