/*
 * Lists the levels of the current package in a scroll view with two levels per column, e.g. 7
 * levels need 4 columns. It redraws and scrolls back to the start on the "LevelRender" message. It
 * warns when a level is not ready and no network is available, and it forwards taps to every
 * LevelItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using OneP.InfinityScrollView;
public class LevelPanel : MonoBehaviour, IPointerClickHandler {

	public InfinityScrollView scrollView;
	
	public Text title;
	
	public RectTransform titleBG;
	
	public RectTransform setting;
	
	public RectTransform back;

	private Package package;

	void Awake() {
		package = Packages.Instance.Current;
		title.text = package.display_name;
		
		Messenger.AddListener("LevelRender", Render);
		
		// With IsIPhoneX the title bar uses another sprite scaled by designWidth / 2001, the
		// setting and back buttons move by mirrored offsets, and the scroll view gets extra length
		// and padding.
		if(GameManager.Instance.IsIPhoneX) {
			titleBG.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/choosescene_top_bar@3x");
			
			float scale = Constants.designWidth / 2001.0f;
			titleBG.transform.localScale = new Vector3(scale,scale,1.0f);
			
			Vector3 settingPos = setting.localPosition;			
			setting.localPosition = new Vector3(settingPos.x + (Constants.designWidth - 2001) / 2.0f - Constants.designWidth / 2001.0f * 26.5f, settingPos.y - Constants.designWidth / 2001.0f * 30, settingPos.z);
			
			Vector3 backPos = back.localPosition;
			back.localPosition = new Vector3(backPos.x - (Constants.designWidth - 2001) / 2.0f + Constants.designWidth / 2001.0f * 26.5f, backPos.y - Constants.designWidth / 2001.0f * 30, backPos.z);
			
			
			scrollView.extraContentLength = 180.0f;
			scrollView.padding = 90.0f;
		}
		
		GameManager.Instance.LoadSnowEffect();
		
		Native.Instance.CrashLog("LevelPanel");
	}

	void Start () {	
		scrollView.Setup((int)Mathf.Ceil(Packages.Instance.Current.levels.Count / 2.0f));

		foreach (Level level in package.levels) {
			// Only the first not-ready level is examined; the loop stops there whether or not the
			// warning is shown.
			if(!level.thumb_ready || !level.game_ready) {
				if(!PluginManager.netAvailable) {
					DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
				}
				break;
			}
		}
		
		transform.SetAsFirstSibling();
	}
	
	public void OnPointerClick(PointerEventData eventData) {
		// Every LevelItem gets the screen position, and each item checks the hit for itself.
		foreach (LevelItem item in scrollView.GetComponentsInChildren<LevelItem>()) {
			item.OnPointerClick(eventData.position);
		}
	}
	
	/// <summary>
	/// Leaving stops the package's level downloads and returns to the theme panel.
	/// </summary>
	public void Back() {
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
		Packages.Instance.Current.StopDownloadLevel();
		GameManager.Instance.DynamicLoadObject(Constants.ThemePanel);
		AudioManager.Instance.PlaySound();
	}
	
	public void Setting() {
		AudioManager.Instance.PlaySound();
		GameManager.Instance.DynamicLoadObject(Constants.SettingPanel);
	}
	
	void OnDestroy() {
		Messenger.RemoveListener("LevelRender", Render);
	}
	
	private void Render() {
		scrollView.Setup((int)Mathf.Ceil(Packages.Instance.Current.levels.Count / 2.0f));
		scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
	}
}
