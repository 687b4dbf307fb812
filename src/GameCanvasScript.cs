/*
 * Sets up the scene from the root canvas. Awake creates the persistentDataPath folders that
 * downloads and level loading use. Start configures input and frame rate, registers a network
 * check and starts GameManager, and resuming the app pauses any running game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class GameCanvasScript : MonoBehaviour 
{
	// Use this for initialization
    private void Awake()
    {
        CreateDirectory("data");
        CreateDirectory("levels");
        CreateDirectory("packages");
        CreateDirectory("tmp");
    }

	void Start () 
	{
		Input.multiTouchEnabled = false;
        PluginManager.Instance.AddNetworkCheckCallBack (OnNetworkCheckCallBack);
		Application.targetFrameRate = 60;
		GameManager.Instance.Start();
	}
    void OnNetworkCheckCallBack(string message)
    {
        Debug.Log("OnNetworkCheckCallBack: " + message);
        // Only the failure case is shown to the player; the message text is just logged.
        if(!PluginManager.netAvailable)
        	DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Native.Instance.CrashLog("OnApplicationPause:" + pauseStatus);
		// Continues only on resume, so a game in progress comes back paused.
		if(pauseStatus)
		{
			return;
		}
		GameObject gamePanelGO = GameObject.Find("/Canvas/GamePanel");
		if (gamePanelGO != null) 
		{
			GamePanel gamePanel = gamePanelGO.GetComponent<GamePanel> ();
			gamePanel.Pause ();
		}
    }
    void CreateDirectory(string name)
    {
        string targetPath = Application.persistentDataPath + "/" + name;
        if (!Directory.Exists(targetPath))
        {
            Directory.CreateDirectory(targetPath);
        }
    }
}
