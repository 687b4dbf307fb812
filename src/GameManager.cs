/*
 * Lazy singleton that owns the UI canvas. Its constructor picks the CanvasScaler reference
 * resolution for tablet, notched-phone or ordinary phone screens, and the loader methods create
 * prefabs from Resources using device-specific folders. LoadAssetLevelSync and
 * InstantiateGameObjectSync build the play screen by placing a level prefab inside the GamePanel
 * scroll view and scaling it. Pause is reference-counted and broadcast through Messenger, and
 * SendEvent forwards analytics to Native. The first Instance access must happen once /Canvas
 * exists, because the constructor looks it up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
public class GameManager 
{
	private static GameManager instance = null;
    public GameObject canvas;
    public GameObject panel;
    public List<string> events = new List<string>();
    public bool hasNewsblast;
    public bool IsIPhoneX;
    /// <summary>
    /// Count of outstanding pause requests kept by Pause.
    /// </summary>
    public int referenceCount;
    private GameObject snow1;
    private GameObject snow2;
    private List<string> prefabNames = new List<string>();
	private bool isPhone = true;

    public GameManager()
    {
        IsIPhoneX = Native.Instance.CheckIPhoneX();
        canvas = GameObject.Find("/Canvas");
        CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
        // A ratio below 1.5 counts as a tablet: a 2048×1536 screen (1.33) uses the 2048×1536 level
        // size as its reference. A notched phone fixes the height at 1125 and sets the width from
        // the aspect in integer arithmetic, so 2436×1125 gives 2436. Other phones keep the
        // scaler's authored resolution.
        float ratio = (float)Screen.width / Screen.height;
        if (ratio < 1.5f)
        {
            isPhone = false;
            canvasScaler.referenceResolution = new Vector2(Constants.levelWidth, Constants.levelHeight);
        }
        else if (IsIPhoneX)
        {
            canvasScaler.referenceResolution = new Vector2(Screen.width * 1125 / Screen.height, 1125);
        }
		// Published for the level scaling in LoadAssetLevelSync and InstantiateGameObjectSync.
		Constants.designWidth = canvasScaler.referenceResolution.x;
		Constants.designHeight = canvasScaler.referenceResolution.y;
        prefabNames.Add(Constants.AudioObject);
        prefabNames.Add("Words");
    }

	public bool IsPhone
	{
		get 
		{
			return isPhone;
		}
		set 
		{
			isPhone = value;
		}
	}

    public bool Pause
    {
        set
        {
            // Each true adds a request and each false removes one, never going below zero. With
            // two popups open, closing one leaves the count at 1 and the game still paused.
            // OnPause is sent on every set with the resulting state, even when that state did not
            // change.
            if (value)
            {
                referenceCount++;
            }
            else
            {
                referenceCount--;
                if (referenceCount < 0)
                    referenceCount = 0;
            }
            if (referenceCount > 0)
                Messenger.DispatchEvent<bool>("OnPause", true);
            else
                Messenger.DispatchEvent<bool>("OnPause", false);
        }
        get
        {
            if (referenceCount > 0)
                return true;
            return false;
        }
    }

	public static GameManager Instance
	{
		get 
		{
			if(instance == null)
			{
				instance = new GameManager();
			}
			return instance;
		}
	}

    public void Start()
    {
        DynamicLoadObject(Constants.LoadingPanel);
    }

	public GameObject DynamicLoadObject(string name)
	{
		return Instance.DynamicLoadObject (name, canvas.transform);
	}
	
	public GameObject DynamicLoadObject(string name,Transform pParentTransform)
	{
        // Tries the device folder first and falls back to Prefab/, so a tablet without its own
        // version gets the phone prefab.
        string pathToLoad = GetPrefabPath (name);
		GameObject go = Resources.Load<GameObject>(pathToLoad);
        if (go == null)
        {
            pathToLoad = "Prefab/" + name;
            go = Resources.Load<GameObject>(pathToLoad);
        }
		GameObject instantiatedGO = MonoBehaviour.Instantiate(go);
		instantiatedGO.name = name;
		instantiatedGO.GetComponent<RectTransform>().SetParent(pParentTransform);
        if (instantiatedGO.GetComponent<Image>() != null)
            instantiatedGO.GetComponent<Image>().SetNativeSize();
        // Stretch anchors with zero offsets make the object fill its parent, overriding the size
        // that SetNativeSize just set.
        instantiatedGO.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        instantiatedGO.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        instantiatedGO.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        instantiatedGO.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        instantiatedGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
		instantiatedGO.GetComponent<RectTransform>().localScale = new Vector3 (1, 1, 1);
		
		return instantiatedGO;

	}
	public GameObject DynamicLoadImageObject(string name,Transform pParentTransform)
	{
		string pathToLoad = GetPrefabPath (name);
		GameObject go = Resources.Load<GameObject>(pathToLoad);
        if (go == null)
        {
            pathToLoad = "Prefab/" + name;
            go = Resources.Load<GameObject>(pathToLoad);
        }
        GameObject instantiatedGO = MonoBehaviour.Instantiate(go);
        instantiatedGO.name = name;
        instantiatedGO.transform.SetParent(pParentTransform);
		if (instantiatedGO.GetComponent<Image>() != null)
			instantiatedGO.GetComponent<Image>().SetNativeSize();
		// Centre anchors keep the native size, so the image sits at its parent's centre at its own
		// size.
		instantiatedGO.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f); 
		instantiatedGO.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
		instantiatedGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
		instantiatedGO.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		
		return instantiatedGO;
		
	}

    public GameObject DynamicLoadParticle(string name)
    {
        string pathToLoad = GetPrefabPath(name);
        GameObject go = Resources.Load<GameObject>(pathToLoad);
        if (go == null)
        {
            pathToLoad = "Prefab/" + name;
            go = Resources.Load<GameObject>(pathToLoad);
        }
        GameObject instantiatedGO = MonoBehaviour.Instantiate(go);
        instantiatedGO.name = name;
        instantiatedGO.transform.SetParent(canvas.transform);
        // Vertical offset from the canvas centre, higher on the tablet layout.
        int y = 581;
        if (!isPhone) 
        {
            y = 780;
        }
        instantiatedGO.GetComponent<RectTransform>().localPosition = new Vector3(0, y, 0);
        instantiatedGO.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        return instantiatedGO;

    }

	public string GetPrefabPath(string pPrefabName)
	{
		if (Instance.IsPhone ) 
			return "Prefab/" + pPrefabName;
		else
			return "PrefabPad/" + pPrefabName;
	}
	public void LoadAssetLevelSync()
	{
        Level level = Levels.Instance.Current;
        Package package = Packages.Instance.Current;
        string[] keys = { "scene_id", "theme_name" };
        string[] values = { level.name, package.display_name };
        // Replays send scene_play_again as well as scene_start, both with the same scene and theme
        // parameters.
        if (level.played)
        {
            Instance.SendEvent("scene_play_again", keys, values);
        }
        Instance.SendEvent("scene_start", keys, values);
        GameObject gamePanel = null;
        if (IsIPhoneX)
        {
            gamePanel = Instance.DynamicLoadObject(Constants.GamePanelX, canvas.transform);
        }
        else
        {
            gamePanel = Instance.DynamicLoadObject(Constants.GamePanel, canvas.transform);
        }
        // Placed behind the other canvas children while the level is loaded.
        gamePanel.transform.SetSiblingIndex(0);
        string bundlePath = "";
        // Bundled starter levels come from StreamingAssets; all others come from the download
        // folder that DownloadManager.DownloadGame fills.
        if (level.starting)
            bundlePath = Application.streamingAssetsPath  + "/levels/" + level.name;
        else
            bundlePath = Application.persistentDataPath + "/levels/" + level.name;
        AssetBundle assetBundle = Cache.Instance.LoadLevelFromFile(bundlePath);
        GameObject prefab = null;
        if (assetBundle != null)
            prefab = assetBundle.LoadAsset<GameObject>(level.PrefabName());
        // If the bundle or the prefab is missing, the level is marked not ready, the half-built
        // panel is destroyed and the level list is shown again.
        if (assetBundle == null || prefab == null)
        {
            Levels.Instance.Current.game_ready = false;
            GameObject.Destroy(gamePanel);
            Instance.DynamicLoadObject(Constants.LevelPanel);
            return;
        }
        GameObject scroll = GameObject.Instantiate(prefab);
        scroll.name = level.PrefabName();
        ScrollRect scrollRect = gamePanel.GetComponent<GamePanel>().scroll;
        scroll.transform.SetParent(scrollRect.viewport);
        // The level replaces the scroll view's placeholder content, so scrolling moves the level.
        GameObject.Destroy(scrollRect.content.gameObject);
        scrollRect.content = scroll.GetComponent<RectTransform>();
        if (scroll.GetComponent<Image>() != null)
            scroll.GetComponent<Image>().SetNativeSize();
        scroll.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        scroll.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        scroll.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        scroll.transform.SetSiblingIndex(0);
        // The level goes first inside the viewport, and the game panel becomes the canvas's second
        // child.
        gamePanel.transform.SetSiblingIndex(1);
        // Scale before the final 1.1 factor is 1 on tablets, 0.9770508 on phones and designWidth /
        // 2048 on notched phones. A 1920×1200 phone (aspect 1.6) meets both tests, since 1920/2001
        // ≈ 0.96 < 1200/1125 ≈ 1.07. It therefore uses 0.7324219 and ends at about 0.806.
        float ratio = 1f;
        if (IsPhone)
        {
            ratio = 0.9770508f;
            if (IsIPhoneX)
                ratio = Constants.designWidth / Constants.levelWidth;
            else if (Screen.width / 2001.0f < Screen.height / 1125.0f && (float)Screen.width / Screen.height < 1.65f)
                ratio = 0.7324219f;
        }  
        ratio *= 1.1f;
        scroll.transform.localScale = new Vector3(ratio, ratio, 1);
	}
    public void InstantiateGameObjectSync(GameObject prefab, string assetName)
    {
        // With a null prefab, nothing is built.
        if (prefab != null)
        {
            GameObject gamePanel = null;
            if (IsIPhoneX)
            {
                gamePanel = Instance.DynamicLoadObject(Constants.GamePanelX, canvas.transform);
            }
            else
            {
                gamePanel = Instance.DynamicLoadObject(Constants.GamePanel, canvas.transform);
            }
            gamePanel.transform.SetSiblingIndex(0);
            GameObject scroll = null;
            try
            {
                scroll = GameObject.Instantiate(prefab);
            }
            catch (System.Exception)
            {
                Levels.Instance.Current.game_ready = false;
                return;
            }
            scroll.name = assetName;
            ScrollRect scrollRect = gamePanel.GetComponent<GamePanel>().scroll;
            scroll.transform.SetParent(scrollRect.viewport);
            GameObject.Destroy(scrollRect.content.gameObject);
            scrollRect.content = scroll.GetComponent<RectTransform>();
            if (scroll.GetComponent<Image>() != null)
                scroll.GetComponent<Image>().SetNativeSize();
            scroll.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            scroll.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            scroll.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
            scroll.transform.SetSiblingIndex(0);
            gamePanel.transform.SetSiblingIndex(1);
            // Uses the same scale rules and worked values as LoadAssetLevelSync.
            float ratio = 1f;
            if (IsPhone)
            {
                ratio = 0.9770508f;
                if (IsIPhoneX)
                    ratio = Constants.designWidth / Constants.levelWidth;
                else if (Screen.width / 2001.0f < Screen.height / 1125.0f && (float)Screen.width / Screen.height < 1.65f)
                    ratio = 0.7324219f;
            }
            ratio *= 1.1f;
            scroll.transform.localScale = new Vector3(ratio, ratio, 1);
        }
    }
    public GameObject DynamicLoadSprite(string name, Transform pParentTransform)
    {
        string pathToLoad = GetPrefabPath(name);
        GameObject go = Resources.Load<GameObject>(pathToLoad);
        if (go == null)
        {
            pathToLoad = "Prefab/" + name;
            go = Resources.Load<GameObject>(pathToLoad);
        }
        GameObject instantiatedGO = MonoBehaviour.Instantiate(go);
        instantiatedGO.name = name;
        instantiatedGO.transform.SetParent(pParentTransform);
        // Only the parent and local position are set; the prefab's own anchors and scale are kept.
        instantiatedGO.transform.localPosition = new Vector3(0, 0, 0);
        return instantiatedGO;

    }
    public void LoadSnowEffect()
    {
        // Snow is added only when none is present and App.Instance.particle is 0. Both objects are
        // created and destroyed as a pair, so checking snow1 stands for both.
        if (snow1 == null && App.Instance.particle == 0)
        {
            this.snow1 = DynamicLoadParticle("snowEffect1");
            this.snow2 = DynamicLoadParticle("snowEffect2");
        }
    }
    public void UnloadSnowEffect()
    {
        if (snow1 != null)
        {
            GameObject.Destroy(this.snow1);
            GameObject.Destroy(this.snow2);
            this.snow1 = null;
            this.snow2 = null;
        }
    }
    public void SendEvent(string name)
    {
        Native.Instance.SendEvent(name);
    }
    public void SendEvent(string name, string parameterName, string parameterValue)
    {
        Native.Instance.SendEvent(name, parameterName, parameterValue);
    }
    public void SendEvent(string name, string[] parameterNames, string[] parameterValues)
    {
        // The length of the names array is passed as the parameter count.
        Native.Instance.SendEvent(name, parameterNames, parameterValues, parameterNames.Length);
    }
    public void SendEvent(string name, string[] parameterNames, string[] parameterValues, int[] parameterNumbers)
    {
        Native.Instance.SendEvent(name, parameterNames, parameterValues, parameterNumbers);
    }
}
