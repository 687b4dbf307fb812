/*
 * The game's bridge to the Android side. Calls go to the activity (UnityPlayer.currentActivity),
 * as SubscribeManager reaches it; opening a URL is left to Unity's Application.OpenURL. SendEvent
 * hands analytics events to the activity and keeps each one, with its parameters, as a line of
 * text in GameManager.events, which the events panel lists.
 */
using UnityEngine;

public class Native
{
    static Native instance = null;

    public static Native Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Native();
            }
            return instance;
        }
    }

    AndroidJavaObject activity;

    public Native()
    {
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = player.GetStatic<AndroidJavaObject>("currentActivity");
    }

    // A screen wider than 2.1 : 1 (19.5 : 9 and up) takes the iPhone X layout.
    public bool CheckIPhoneX()
    {
        return (float)Screen.width / Screen.height > 2.1f;
    }

    public void SendEvent(string name)
    {
        activity.Call("sendEvent", name);
        Keep(name);
    }

    public void SendEvent(string name, string parameterName, string parameterValue)
    {
        activity.Call("sendEvent", name, parameterName, parameterValue);
        Keep(name + " " + parameterName + "=" + parameterValue);
    }

    public void SendEvent(string name, string[] parameterNames, string[] parameterValues, int count)
    {
        activity.Call("sendEvents", name, parameterNames, parameterValues, count);
        string text = name;
        for (int i = 0; i < count; i++)
        {
            text += " " + parameterNames[i] + "=" + parameterValues[i];
        }
        Keep(text);
    }

    // The first names take the string values, the rest take the numbers.
    public void SendEvent(string name, string[] parameterNames, string[] parameterValues, int[] parameterNumbers)
    {
        activity.Call("sendEventsWithNumbers", name, parameterNames, parameterValues, parameterNumbers);
        string text = name;
        for (int i = 0; i < parameterNames.Length; i++)
        {
            if (i < parameterValues.Length)
                text += " " + parameterNames[i] + "=" + parameterValues[i];
            else
                text += " " + parameterNames[i] + "=" + parameterNumbers[i - parameterValues.Length];
        }
        Keep(text);
    }

    void Keep(string text)
    {
        GameManager.Instance.events.Add(text);
    }

    public void CrashLog(string message)
    {
        activity.Call("crashLog", message);
    }

    public void EnableIdle(bool enable)
    {
        activity.Call("enableIdle", enable);
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenUrlInside(string title)
    {
        activity.Call("openUrlInside", title);
    }

    public void ShowRect()
    {
        activity.Call("showRect");
    }

    public void RemoveRect()
    {
        activity.Call("removeRect");
    }

    public void Rating()
    {
        activity.Call("rating");
    }

    public void Feedback()
    {
        activity.Call("feedback");
    }

    public void SetUpNotification()
    {
        activity.Call("setUpNotification");
    }

    public void ShowNewsBlast()
    {
        activity.Call("showNewsBlast");
    }
}
