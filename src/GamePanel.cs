/*
 * Holds the in-game GUI over a level. It fits the GUI to the screen. One frame after start it
 * turns on multi-touch and a destroy listener, and it turns both off on destroy. It forwards taps
 * on the scroll area to GameLevel and manages the hint button's limited uses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePanel : MonoBehaviour, IPointerClickHandler {
	
	public GameObject gui;
	
	public Button pauseButton;
	
	public Button hintButton;
	
	public int hintCount = 2;
	
	public ScrollRect scroll;
	
	void Awake() {
		scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(Constants.designWidth, Constants.designHeight);
	}
	
	/// <summary>
	/// On phones narrower than 2001:1125 the GUI shrinks by the aspect ratio, e.g. a 1.6 screen
	/// gives 1.6 / 1.7787 ≈ 0.90; both axes take the x scale.
	/// </summary>
	void Start() {
	
		if(!GameManager.Instance.IsPhone) {
			gui.transform.localScale = new Vector3(1.026f, 1.026f, 1.0f);
		} else if(Screen.width / 2001.0f < Screen.height / 1125.0f) {
			float standardNumber = 2001.0f / 1125.0f;
			float nowNumber = (float)Screen.width / Screen.height;
			float adaptNumber = nowNumber / standardNumber;
			gui.transform.localScale = new Vector3(gui.transform.localScale.x * adaptNumber, gui.transform.localScale.x * adaptNumber, 1.0f);
		}
		
		AudioManager.Instance.PlayMusic();
		GameManager.Instance.UnloadSnowEffect();

		Native.Instance.CrashLog("StartCoroutine StartDelay");
		StartCoroutine(StartDelay());
	}


	
	/// <summary>
	/// Waiting one frame holds back multi-touch and the DestroyGamePanel listener until after the
	/// first frame.
	/// </summary>
	private IEnumerator StartDelay() {
		yield return null;
		Input.multiTouchEnabled = true;
		Messenger.AddListener("DestroyGamePanel", DestroyGamePanel);
		Native.Instance.EnableIdle(true);
	}
	
	private void DestroyGamePanel() {
		Destroy(gameObject);
	}
	
	void OnDestroy() {
		Input.multiTouchEnabled = false;
		Messenger.RemoveListener("DestroyGamePanel", DestroyGamePanel);
		Native.Instance.EnableIdle(false);
	}
	
	public void OnPointerClick(PointerEventData eventData) {
		GameLevel.Instance.OnPointerClick(scroll.content, eventData);
	}
	
	public void Pause() {
		if(!GameManager.Instance.Pause) {
			AudioManager.Instance.PlaySound();
			GameManager.Instance.DynamicLoadObject(Constants.PausePanel);
		}
	}
	
	/// <summary>
	/// Each use lowers hintCount and updates the count label; at zero the button is disabled and
	/// greyed. The hint itself comes from MoveToScreenCenter, and an analytics event carries the
	/// level, the theme and the hinted word, which is empty when no words remain.
	/// </summary>
	public void Hint() {
		if(hintCount > 0) {
			hintCount--;
			if(hintCount == 1) {
				hintButton.transform.GetChild(0).GetComponent<Text>().text = "x1";
			} else if (hintCount == 0) {
				hintButton.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
				hintButton.enabled = false;
				hintButton.GetComponent<Image>().color = Color.gray;
			}
			
			string hint_word = GameLevel.Instance.MoveToScreenCenter();
			
			AudioManager.Instance.PlaySound("hint");
			
			string[] keys = {"scene_id", "theme_name", "hint_word"};
			string[] values = {Levels.Instance.Current.name , Packages.Instance.Current.display_name, hint_word};
			GameManager.Instance.SendEvent("scene_hint", keys, values);
		}
	}
	
	/// <summary>
	/// Called by the end-of-round coroutine so that the buttons no longer respond.
	/// </summary>
	public void Disable() {
		pauseButton.enabled = false;
		hintButton.enabled = false;
	}
	
	public void Complete() {
		gui.SetActive(false);
	}
}
