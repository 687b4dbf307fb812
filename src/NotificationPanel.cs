/*
 * Asks about notifications while pausing the game and music, which OnDestroy resumes. The choice
 * is stored in PlayerPrefs as notification_flag 2 for yes or 1 for no, and a no also saves the
 * current time. Either way the choice is reported as an event.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanel : MonoBehaviour {

	void Awake() {
		if(!GameManager.Instance.IsPhone) {
			transform.localScale = new Vector3(1.026f, 1.026f, 1.0f);
		}
		GameManager.Instance.Pause = true;
		AudioManager.Instance.PauseMusic();
	}
	
	void OnDestroy() {		
		GameManager.Instance.Pause = false;
		AudioManager.Instance.ResumeMusic();
	}

	public void Ok() {
		AudioManager.Instance.PlaySound();
		Destroy(gameObject);
			
		Native.Instance.SetUpNotification();
		
		PlayerPrefs.SetInt("notification_flag", 2);
		
		GameManager.Instance.SendEvent("notification_popup_selection", "selection", "yes");
	}
	
	public void NotNow() {
		AudioManager.Instance.PlaySound();
		Destroy(gameObject);
		PlayerPrefs.SetInt("notification_flag", 1);
		PlayerPrefs.SetString("maybe_time", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		GameManager.Instance.SendEvent("notification_popup_selection", "selection", "no");
	}
}
