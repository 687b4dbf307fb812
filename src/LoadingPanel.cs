/*
 * Startup screen: it lays out for phones and larger screens, preloads package sprites in the
 * background, and fills a progress bar. The play button appears once the bar is full and Cache
 * reports finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour {

	public Image _loadingBar;
	
	public GameObject playButton;
	
	public GameObject progress;
	
	public Transform policy;
	
	public Transform gui;
	
	public Image background;
	
	private float currentProgressValue;
	
	private float maxProgressValue = 100;
	
	private bool isStopUpdate;
	
	private float acc;
	
	void Awake() {
		if(!GameManager.Instance.IsPhone) {
			transform.localScale = new Vector3(1.026f, 1.026f, 1.0f);
		
			Vector3 policyPos = policy.localPosition;
			if(Screen.width < 1025) {
				policy.localPosition = new Vector3(policyPos.x + 16, policyPos.y, policyPos.z);
			} else {
				policy.localPosition = new Vector3(policyPos.x + 10, policyPos.y, policyPos.z);
			}
			
			background.sprite = Resources.Load<Sprite>("Image/home_bg@3x");
			background.SetNativeSize();
			
		} else {
			float scale = (float)Screen.width / Screen.height;
			if(scale > 1.7778f) {
				Vector3 policyPos = policy.localPosition;
				policy.localPosition = new Vector3(policyPos.x + 10, policyPos.y, policyPos.z);

			}
			if(GameManager.Instance.IsIPhoneX) {
				Vector3 guisPos = gui.localPosition;
				gui.localPosition = new Vector3(guisPos.x, guisPos.y + 70, guisPos.z);
			}
		}

		// The background is scaled up by the larger of the two ratios to cover the design area but
		// never shrunk, e.g. ratios 1.2 and 1.5 give 1.5, while 0.8 and 0.9 leave it at 1.
		Rect backgroundRect = background.sprite.rect;
		float bgWScale = Constants.designWidth / backgroundRect.width;
		float bgHScale = Constants.designHeight / backgroundRect.height;
		float bgScale = bgWScale > bgHScale ? bgWScale : bgHScale;
		if(bgScale > 1.0f) {
			background.transform.localScale = new Vector3(bgScale, bgScale, 1.0f);
		}
		
		_loadingBar.fillAmount = 0;
	}
	
	void Start() {
		GameManager.Instance.DynamicLoadSprite(Constants.AudioObject, null);
	}

	void Update () {
		// Every 0.1 s the packages are asked in order to preload a sprite, stopping at the first
		// that returns true; this keeps running after the bar has stopped.
		acc += Time.deltaTime;
		if(acc > 0.1f) {
			acc = 0;
			foreach (Package package in Packages.Instance.data) {
				if(package.PreloadSprite()) {
					break;
				}
			}
		}
		if(isStopUpdate) {
			return;	
		}
		// The bar advances one percent per frame, so it fills after 100 frames, but the play
		// button also waits on Cache.IsFinish.
		currentProgressValue += 1;
		if(currentProgressValue > maxProgressValue) {
			currentProgressValue = maxProgressValue;
		}
		_loadingBar.fillAmount = currentProgressValue * 0.01f;
		if(currentProgressValue >= maxProgressValue && Cache.Instance.IsFinish()) {
			isStopUpdate = true;
			playButton.SetActive(true);
			progress.SetActive(false);
			AudioManager.Instance.PlayMainMusic(true);
		}
	}
	
	void OnDestroy() {
		Resources.UnloadUnusedAssets();
	}
	
	public void ToMenuPanel() {
		Destroy(gameObject);
		GameManager.Instance.DynamicLoadObject(Constants.ThemePanel);
		AudioManager.Instance.PlaySound("loading");
	}
	
	/// <summary>
	/// Terms and Policy open fixed web pages through Native.
	/// </summary>
	public void Terms() {
		Native.Instance.OpenUrl("https://www.gamestudio.example/terms-of-service");
	}
	
	public void Policy() {
		Native.Instance.OpenUrl("https://www.gamestudio.example/privacy-policy");
	}
}
