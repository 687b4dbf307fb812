/*
 * Refreshes remote JSON data from a per-frame state machine. It fetches app.json and compares its
 * version with the local App. When newer, it fetches package.json and level.json and applies them
 * once both carry app.json's version, but a raised force_update_version stops everything. Download
 * callbacks count finished files in jsonCount, and a failure stops updating. ForceRefresh re-arms
 * a finished check at hour 12, testing every 300 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	public static UpdateManager instance = null;
	public static UpdateManager Instance
	{
		get
		{
			return instance;
		}
	}

    private int jsonCount;
    private bool isDownloadMain = false;
    private string MyStorageBucket = "gs://game-storage.appspot.com/";

	private enum State
	{
		None,
		CheckVersion,
        DownloadJson,
		Finished
	}

	private State state = State.None;

	private void Awake()
	{
		instance = this;
	}

	bool updating = true;
	/// <summary>
	/// Counts rounds of the package and level download, capped at three.
	/// </summary>
	int tryCount = 1;
	IEnumerator refresh;
	private void Start()
	{
		refresh = ForceRefresh();
		StartCoroutine(refresh);
        Native.Instance.CrashLog("StartCoroutine ForceRefresh");
	}

	IEnumerator ForceRefresh()
	{
		while(true)
		{
			yield return new WaitForSeconds(300);

			// The loop breaks after one re-arm, so each run of the coroutine restarts the check at
			// most once.
			if (!updating && System.DateTime.Now.Hour == 12)
			{
				state = State.None;
				tryCount = 1;
				updating = true;
                break;
			}
		}
	}

	private bool downloading = true;
	private App app;
    private Packages packages;
    private Levels levels;
	private void Update()
	{
		if(!updating)
        {
            return;
        }

        switch (state) {
		case State.None:
            jsonCount = 0;
		    DownloadJson("app.json");
		    state = State.CheckVersion;
			break;
		
		case State.CheckVersion:

            // jsonCount is reset in None, so 1 means app.json has arrived.
            if (jsonCount == 1)
			{
				app = App.LoadTemp();

				if (App.Instance.version < app.version)
				{
					// A raised force_update_version stops both updating and the refresh loop
					// instead of downloading data.
					if (App.Instance.force_update_version < app.force_update_version)
					{
						Debug.Log("需要强制更新");
						updating = false;
						StopCoroutine(refresh);
					}
					else
					{
                        DownloadJson("package.json");
                        DownloadJson("level.json");
                        state = State.DownloadJson;
					}
				} else {
					updating = false;
				}
			}
			break;

        case State.DownloadJson:
                // The count still includes app.json, so 3 means both data files are in.
                if (jsonCount >= 3)
                {
                    packages = Packages.LoadTemp();
                    levels = Levels.LoadTemp();

                    if (packages.version == app.version && levels.version == app.version)
                    {
                        state = State.Finished;
                    }
                    else
                    {
                        // A version mismatch retries from app.json; the third failed round brings
                        // tryCount to 4 and stops updating.
                        tryCount++;
                        if (tryCount > 3)
                        {
                            updating = false;
                        }
                        else
                        {
                            state = State.None;
                        }
                    }
                }
                break;

			case State.Finished:
				
				Debug.Log("Finished!!!!!!");
				// Packages and levels are applied and regrouped before App takes the new version.
				UpdateData();
				updating = false;
				Packages.Instance.CheckReady(null);
				break;
		}
	}

    private void DownloadJson(string filename)
    {
        string link = Downloaders.Instance.GetReferenceFromUrl(MyStorageBucket + "hidd/data/BIGB5001/" + filename);
        string localFilePath = Application.persistentDataPath + "/tmp/" + filename;
        downloading = true;

        // The callback receives whether the download failed: success bumps jsonCount, and failure
        // stops updating.
        Downloaders.Instance.GetFileAsync(link, localFilePath).ContinueWith(isFaulted =>
        {
            if (!isFaulted)
            {
                Debug.Log("File downloaded: " + filename);
                jsonCount++;
            }
            else
            {
                updating = false;
            }
            downloading = false;
        });
    }

	private void UpdateData()
	{
		Packages.Instance.Update(packages);
		Levels.Instance.Update(levels);
        Packages.Instance.PackUpLevels();
		App.Instance.Update(app);
	}

	private void OnDestroy()
	{
		// Stops the refresh loop together with the object.
		updating = false;
		StopCoroutine(refresh);
	}

	public string GetMyStorageBucket()
	{
        return MyStorageBucket;
	}
}
